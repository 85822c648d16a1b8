/*
 * Gives shared Xamarin.Forms code Android toast messages: the assembly attribute registers
 * ToastMsg as the IAndroidMsg dependency, and each method builds a toast and shows it at once.
 */
using Android.App;
using Android.Widget;
using TireInsightBLE.Interface;

[assembly: Xamarin.Forms.Dependency(typeof(TireInsightBLE.Droid.ToastMsg))]

namespace TireInsightBLE.Droid
{
    public class ToastMsg:IAndroidMsg
    {
        public void LongTime(string message)
        {
            // The application context is used, so a toast can be shown even when no activity is at
            // hand.
            Toast mytoast = Toast.MakeText(Application.Context, message, ToastLength.Long);//做toast时将字符串参数传进去  
            mytoast.Show();  //做toast  
        }
        public void ShortTime(string message)
        {
            Toast mytoast = Toast.MakeText(Application.Context, message, ToastLength.Short);//做toast时将字符串参数传进去  
            mytoast.Show();  //做toast  
        }
    }
}
