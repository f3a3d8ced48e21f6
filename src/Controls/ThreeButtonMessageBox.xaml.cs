using System;
using System.Windows;
using System.Windows.Input;
using FunctionCore;
using QUALERIO.Function;

namespace QUALERIO.Controls
{
    /// <summary>
    /// Interaction logic for ThreeButtonMessageBox.xaml
    /// </summary>
    public partial class ThreeButtonMessageBox
    {
        public bool rememberDecision = false;
        public static Function.MessageChannel.QuestionParameter _parameter;
        public static ThreeButtonMessageBox Box;

        public ThreeButtonMessageBox(Function.MessageChannel.QuestionParameter parameter)
        {
            //Get parameter
            _parameter = parameter;
            // Box always points at the most recently constructed dialog, and every click handler
            // closes Box, so only one dialog should be open at a time.
            Box = this;
            InitializeComponent();
            try
            {
                //Set owner window
                Owner = MainWindow.main;
                WindowStartupLocation = WindowStartupLocation.CenterOwner;
            }
            catch (Exception)
            {
                // If setting the owner fails, the dialog stays on top and is positioned by the
                // helper instead of centred on the main window.
                Topmost = true;
                var msgPos = Helper.GetPos(this);
                Top = msgPos.X;
                Left = msgPos.Y;
            }
        }


        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Helper.LoadWindowButtonsAndTitle(this, false, false);

            //Set the arrow mouse cursor in this window
            Mouse.OverrideCursor = Cursors.Arrow;

            //If second message text is null set only one message text
            if (_parameter.SecondMessageText == null)
            {
                MessageText.Text = _parameter.MessageText;
            }
            else
            {
                //If secondmessage text not null the add both messages
                MessageText.Text = _parameter.MessageText + Environment.NewLine + _parameter.SecondMessageText;
            }
            
            //If showremeberchk is true then set. If not then decision mode is off
            if (_parameter.ShowRememberchk)
            {
                chkRememberDecision.Visibility = Visibility.Visible;
            } 
            else
            {
                // With the checkbox hidden, the decision stays off whatever the caller set.
                rememberDecision = false;
            }

            //Set button texts
            SetButton(NoButton, _parameter.ButtonRightText, _parameter.ButtonRightResult);
            SetButton(YesButton, _parameter.ButtonMiddleText, _parameter.ButtonMiddleResult);
            SetButton(OtherButton, _parameter.ButtonLeftText, _parameter.ButtonLeftResult);
        }


        static void SetButton(System.Windows.Controls.Button button, string buttonText, string buttonResult)
        {
            // Only an exact empty string hides the button; null text leaves it visible with no
            // content.
            if (buttonText == "")
            {
                //if the button text is empty then hide the button
                button.Visibility = Visibility.Collapsed;
            }
            button.Content = buttonText;
            button.CommandParameter = buttonResult;
        }


        private void OtherButton_Click(object sender, EventArgs e)
        {
            //Send back the result
            ServiceInterface.WriteToLog("Dialogresult is " + OtherButton.CommandParameter.ToString());
            // The result string must not be null, or ToString throws before the answer is sent.
            MessageChannel.SendAnswer(OtherButton.CommandParameter.ToString());
            Box.Close();
        }


        private void NoButton_Click(object sender, EventArgs e)
        {
            //Send back the result
            ServiceInterface.WriteToLog("Dialogresult is " + NoButton.CommandParameter.ToString());
            MessageChannel.SendAnswer(NoButton.CommandParameter.ToString());
            Box.Close();
        }


        private void YesButton_Click(object sender, EventArgs e)
        {
            //Send back the result
            ServiceInterface.WriteToLog("Dialogresult is " + YesButton.CommandParameter.ToString());
            MessageChannel.SendAnswer(YesButton.CommandParameter.ToString());
            Box.Close();
        }


        private void chkRememberDecision_CheckedChanged(object sender, EventArgs e)
        {
            rememberDecision = chkRememberDecision.IsChecked.Value;
            // Only checking turns volume locking on; unchecking does not turn it off in either
            // command.
            if (rememberDecision)
            {
                QUALERIO.Function.Engine.Commands.EraseDisk.SetCbLockVolume(rememberDecision);
                QUALERIO.Function.Engine.Commands.FreeSpaceWiping.SetCbLockVolume(rememberDecision);
            }
        }


        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            //If a mousebutton is holded down while mouse cursor on the window then move the window
            if (e.ChangedButton == MouseButton.Left)
            {
                // DragMove requires the left button to be held, hence the button check.
                DragMove();
            }
        }
    }
}
