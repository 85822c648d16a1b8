// Stand-in for Xam.Plugin.Media (not served by any registry): the gallery and the camera ask the
// phone for the path of a picture file.
using System.IO;
using System.Threading.Tasks;
using Plugin.Media.Abstractions;
using Xamarin.Forms;

namespace Plugin.Media.Abstractions
{
    public enum PhotoSize
    {
        Large
    }

    public class PickMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class StoreCameraMediaOptions
    {
        public PhotoSize PhotoSize { get; set; }
    }

    public class MediaFile
    {
        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; }

        public Stream GetStream()
        {
            return File.OpenRead(Path);
        }
    }
}

namespace Plugin.Media
{
    public class CrossMedia
    {
        public static CrossMedia Current { get; } = new CrossMedia();

        public Task<bool> Initialize()
        {
            return Task.FromResult(true);
        }

        public Task<MediaFile> PickPhotoAsync(PickMediaOptions options = null)
        {
            return AskPath("gallery");
        }

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            return AskPath("camera");
        }

        // The phone shows the request as a prompt; no answer, or a path of no file, picks nothing.
        private static async Task<MediaFile> AskPath(string source)
        {
            string path = await Application.Current.MainPage.DisplayPromptAsync(source, "path of the picture file");
            return File.Exists(path) ? new MediaFile(Path.GetFullPath(path)) : null;
        }
    }
}
