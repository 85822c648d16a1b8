using System.Resources;

namespace TireInsightBLE.AppResources
{
    /// <summary>The app's resources (ResourceFiles.resx).</summary>
    public class ResourceFiles
    {
        private static readonly ResourceManager resourceManager =
            new ResourceManager("TireInsightBLE.AppResources.ResourceFiles", typeof(ResourceFiles).Assembly);

        /// <summary>The text table: a row index, then one tab-separated column per language.</summary>
        public static string Language => resourceManager.GetString("Language");
    }
}
