// The tests share Windows Forms and the registry, so they run one at a time.
[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TestCom.Tests
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// Drives a TestComForm the way Main creates it: controls found by name, buttons clicked.
    /// </summary>
    internal static class FormDriver
    {
        public static TestComForm Show()
        {
            TestComForm form = new TestComForm();
            form.Show();
            Application.DoEvents();
            return form;
        }

        public static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true)[0];
        }

        public static void Click(Form form, string buttonName)
        {
            Find<Button>(form, buttonName).PerformClick();
        }

        /// <summary>
        /// Runs the action and closes each message box it opens; returns how many were opened.
        /// </summary>
        public static int ClosingMessageBoxes(Form form, Action action)
        {
            int shown = 0;
            using (Timer timer = new Timer())
            {
                timer.Interval = 50;
                timer.Tick += (sender, e) =>
                {
                    foreach (Form open in Application.OpenForms)
                    {
                        if (open != form && open.Visible)
                        {
                            shown++;
                            open.Close();
                            return;
                        }
                    }
                };
                timer.Start();
                action();
            }
            return shown;
        }
    }
}
