/*
 * Names the rows of the text table so that pages can write
 * MultiLanguage.mainLan[(int)ConstantText.MainText.YES] instead of a bare index. Each value must
 * equal the index column of its row in the resource table, so renumbering a row means changing the
 * matching member.
 */
namespace TireInsightBLE.AppResources
{
    /// <summary>Row indices of the text table (ResourceFiles.Language).</summary>
    public static class ConstantText
    {
        public enum MainText
        {
            /// <summary>
            /// The values are not consecutive because other rows are used elsewhere, some by bare
            /// number (AboutPage reads 64, 69 and 70 directly).
            /// </summary>
            Notice = 9,
            YES = 12,
            NO = 13,
            Save = 14,
            Manual_Text = 41,
            Deflation_State = 42,
            Learn_Exit = 43,
            Learning = 44,
            No_Learning = 45,
            Bluoth_Open = 46,
            Deflation_State_Using = 47,
            Deflation_iD_Fail = 48,
            Id_LearningNG = 49,
            Manual_UsingState = 50,
            WheelUpdateOK = 51,
            WheelAdd_Result_Title = 52,
            WheelAdd_Result = 53,
            WheelAdd_ToSelect = 54,
            WheelAdd_Continue = 55,
            WheelName = 56,
            InputNG = 66,
            iDRepeat = 67,
            iDRepeatMessage = 68,
            IdScan_Error_Learning = 71,
            AddWheelName = 76,
            TargePicture = 77,
            AddPictureCamera = 79,
            AddPictureLocal = 80,
            DefaultCarPicture = 81,
            NoEmpty = 84,
            Warning = 90,
            NameRepeat = 95,
            Permission_NoRead = 100,
        }
    }

    /// <summary>Row indices of the per-tyre texts of the ID learning page.</summary>
    public enum LanguageContent
    {
        /// <summary>
        /// Each group of eight rows is consecutive, so tyre n (0-based) is the group's _1 member
        /// plus n: TireInput_1 + 3 is row 20, and TireMessageFiveDigits_8 is row 40.
        /// </summary>
        TireInput_1 = 17, TireInput_2, TireInput_3, TireInput_4, TireInput_5, TireInput_6, TireInput_7, TireInput_8,
        TireMessageSevenDigits_1 = 25, TireMessageSevenDigits_2, TireMessageSevenDigits_3, TireMessageSevenDigits_4,
        TireMessageSevenDigits_5, TireMessageSevenDigits_6, TireMessageSevenDigits_7, TireMessageSevenDigits_8,
        TireMessageFiveDigits_1 = 33, TireMessageFiveDigits_2, TireMessageFiveDigits_3, TireMessageFiveDigits_4,
        TireMessageFiveDigits_5, TireMessageFiveDigits_6, TireMessageFiveDigits_7, TireMessageFiveDigits_8,
    }
}
