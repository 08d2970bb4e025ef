/*
 * Page code-behind whose two buttons run the helper's set or delete routine. Each handler appends
 * the returned log to ResultBox.
 */
using System;

using Windows.UI.Xaml;
using Windows.UI.Xaml.Controls;

namespace WindowsAttestationTest
{
    public sealed partial class MainPage : Page
    {
        public MainPage()
        {
            this.InitializeComponent();
        }

        private async void Button_Click_Start(object sender, RoutedEventArgs e)
        {
            // The text is read before the await and written back with the new log appended, so any
            // edit made to the box during the call is lost.
            string strText = ResultBox.Text;

            // Set hello keys.
            string textOutput = await HelloHelper.SetHelloKeys();
            ResultBox.Text = strText + textOutput;
        }

        private async void Button_Click_Clear(object sender, RoutedEventArgs e)
        {
            string strText = ResultBox.Text;

            string textOutput = await HelloHelper.DeleteHelloKey();
            ResultBox.Text = strText + textOutput;
        }
    }
}
