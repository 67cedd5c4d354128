/*
 * The start: opens one window holding a WFContainer and embeds the client whose path is the first
 * command-line argument; the program ends when that client exits.
 */
using System;
using System.Windows;

namespace WechatTool
{
    public partial class App : Application
    {
        protected override void OnStartup(StartupEventArgs e)
        {
            base.OnStartup(e);
            if (e.Args.Length == 0)
            {
                MessageBox.Show("WechatTool.exe <path of the client's .exe>", "WechatTool");
                Shutdown();
                return;
            }
            WFContainer container = new WFContainer();
            // Raised off the UI thread when the client exits.
            container.ProcessExitedHandle = delegate { Dispatcher.BeginInvoke((Action)delegate { Shutdown(); }); };
            Window window = new Window { Title = "WechatTool", Content = container };
            // Loaded comes after AppContainer has built its child window, so there is a parent.
            window.Loaded += delegate { container.EmbedProcess(e.Args[0]); };
            window.Show();
        }
    }
}
