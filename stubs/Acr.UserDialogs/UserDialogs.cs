// Stand-in for Acr.UserDialogs, which no registry here serves: dialogs on the console. Alerts and
// progress are written to standard output; a prompt reads the next line of standard input.
using System;
using System.Threading.Tasks;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        Black,
        Clear,
        Gradient,
        None,
    }

    public enum InputType
    {
        Default,
        Name,
    }

    public class PromptConfig
    {
        public InputType InputType { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }

    public class PromptResult
    {
        public bool Ok { get; }
        public string Value { get; }

        public PromptResult(bool ok, string value)
        {
            Ok = ok;
            Value = value;
        }
    }

    public interface IProgressDialog : IDisposable
    {
        int PercentComplete { get; set; }
        void Show();
        void Hide();
    }

    public interface IUserDialogs
    {
        void Alert(string message, string title = null, string okText = null);
        void ShowLoading(string title = null, MaskType? maskType = null);
        void HideLoading();
        IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null);
        Task<PromptResult> PromptAsync(PromptConfig config);
    }

    public class UserDialogs : IUserDialogs
    {
        public static IUserDialogs Instance { get; } = new UserDialogs();

        /// <summary>
        /// Only the message is written; the title and okText, which Acr shows in its dialog, are
        /// ignored here.
        /// </summary>
        public void Alert(string message, string title = null, string okText = null)
        {
            Console.WriteLine($"[alert] {message}");
        }

        /// <summary>
        /// Empty here, whereas Acr shows a loading indicator; HideLoading likewise does nothing.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
        }

        public void HideLoading()
        {
        }

        /// <summary>
        /// The title, onCancel, cancelText and show arguments are ignored: no dialog appears, and
        /// only the percentages are written as they are set.
        /// </summary>
        public IProgressDialog Progress(string title = null, Action onCancel = null, string cancelText = null, bool show = true, MaskType? maskType = null)
        {
            return new ConsoleProgress();
        }

        /// <summary>
        /// An empty line or the end of input cancels.
        /// </summary>
        public Task<PromptResult> PromptAsync(PromptConfig config)
        {
            Console.WriteLine($"[prompt] {config.Title} ({config.Text}):");
            var line = Console.In.ReadLine();
            Console.WriteLine($"[prompt] < {line}");
            return Task.FromResult(new PromptResult(!string.IsNullOrEmpty(line), line));
        }

        private class ConsoleProgress : IProgressDialog
        {
            private int _percent;

            public int PercentComplete
            {
                get { return _percent; }
                set
                {
                    _percent = value;
                    Console.WriteLine($"[progress] {value}%");
                }
            }

            public void Show()
            {
            }

            public void Hide()
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
