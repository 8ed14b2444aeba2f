// Stand-in for Acr.UserDialogs (no registry serves it): the dialogs the app opens are kept as
// state that the host stand-in shows and that a tap on OK, Confirm or Cancel answers.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace Acr.UserDialogs
{
    public enum MaskType
    {
        None,
        Clear,
        Black,
        Gradient
    }

    public class AlertConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
    }

    public class ConfirmConfig
    {
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; } = "OK";
        public string CancelText { get; set; } = "Cancel";
    }

    public class ToastConfig
    {
        public ToastConfig(string message)
        {
            Message = message;
        }

        public string Message { get; set; }
        public TimeSpan Duration { get; set; } = TimeSpan.FromSeconds(3);
        public Color BackgroundColor { get; set; }
        public Color MessageTextColor { get; set; }
    }

    /// <summary>
    /// An open alert or confirm: Answer closes it with the button's result.
    /// </summary>
    public class Dialog
    {
        internal TaskCompletionSource<bool> Result = new TaskCompletionSource<bool>();
        public string Title { get; set; }
        public string Message { get; set; }
        public string OkText { get; set; }
        public string CancelText { get; set; }

        public void Answer(bool ok)
        {
            UserDialogs.Instance.Close(this);
            Result.TrySetResult(ok);
        }
    }

    public class UserDialogs
    {
        public static UserDialogs Instance { get; } = new UserDialogs();

        readonly object gate = new object();
        readonly List<Dialog> dialogs = new List<Dialog>();
        ToastConfig toast;
        DateTime toastUntil;

        public string LoadingMessage { get; private set; }

        public IReadOnlyList<Dialog> OpenDialogs
        {
            get { lock (gate) return dialogs.ToArray(); }
        }

        public ToastConfig CurrentToast
        {
            get { lock (gate) return DateTime.Now < toastUntil ? toast : null; }
        }

        /// <summary>
        /// Only records the dialog and returns nothing, unlike Acr.UserDialogs, whose Alert shows
        /// it and returns an IDisposable.
        /// </summary>
        public void Alert(AlertConfig config)
        {
            Open(new Dialog { Title = config.Title, Message = config.Message, OkText = config.OkText });
        }

        public Task<bool> ConfirmAsync(ConfirmConfig config)
        {
            var dialog = new Dialog { Title = config.Title, Message = config.Message, OkText = config.OkText, CancelText = config.CancelText };
            Open(dialog);
            return dialog.Result.Task;
        }

        /// <summary>
        /// Draws nothing and ignores maskType; only the title is kept in LoadingMessage, unlike
        /// Acr.UserDialogs, which shows a loading dialog with the chosen mask.
        /// </summary>
        public void ShowLoading(string title = null, MaskType? maskType = null)
        {
            lock (gate) LoadingMessage = title ?? "";
        }

        public void HideLoading()
        {
            lock (gate) LoadingMessage = null;
        }

        public void Toast(ToastConfig config)
        {
            lock (gate)
            {
                toast = config;
                toastUntil = DateTime.Now + config.Duration;
            }
        }

        /// <summary>
        /// Closes every dialog and the loading message, as a fresh start of the app would.
        /// </summary>
        public void Reset()
        {
            lock (gate)
            {
                dialogs.Clear();
                LoadingMessage = null;
                toast = null;
            }
        }

        void Open(Dialog dialog)
        {
            lock (gate) dialogs.Add(dialog);
        }

        internal void Close(Dialog dialog)
        {
            lock (gate) dialogs.Remove(dialog);
        }
    }
}
