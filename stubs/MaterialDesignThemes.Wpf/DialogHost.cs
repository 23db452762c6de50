// Stand-in for the DialogHost of the MaterialDesignThemes package, which is not served here.
// Only what BrineRex calls: a ContentControl that shows one dialog at a time as a modal overlay
// over its own content, found by Identifier, closed by InternalClose or CloseDialogCommand.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("http://materialdesigninxaml.net/winfx/xaml/themes", "MaterialDesignThemes.Wpf")]

namespace MaterialDesignThemes.Wpf
{
    /// <summary>
    /// The lookup returns the first loaded host whose Identifier matches; the real DialogHost
    /// throws when more than one loaded host matches the identifier.
    /// </summary>
    public class DialogHost : ContentControl
    {
        public static readonly RoutedCommand CloseDialogCommand = new RoutedCommand("CloseDialog", typeof(DialogHost));

        public static readonly DependencyProperty IdentifierProperty =
            DependencyProperty.Register("Identifier", typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty DialogContentProperty =
            DependencyProperty.Register("DialogContent", typeof(object), typeof(DialogHost));

        public static readonly DependencyProperty IsOpenProperty =
            DependencyProperty.Register("IsOpen", typeof(bool), typeof(DialogHost));

        private static readonly List<DialogHost> LoadedInstances = new List<DialogHost>();

        private TaskCompletionSource<object> pending;

        public object Identifier
        {
            get { return GetValue(IdentifierProperty); }
            set { SetValue(IdentifierProperty, value); }
        }

        public object DialogContent
        {
            get { return GetValue(DialogContentProperty); }
            set { SetValue(DialogContentProperty, value); }
        }

        public bool IsOpen
        {
            get { return (bool)GetValue(IsOpenProperty); }
            set { SetValue(IsOpenProperty, value); }
        }

        public DialogHost()
        {
            Template = BuildTemplate();
            CommandBindings.Add(new CommandBinding(CloseDialogCommand, (s, e) => InternalClose(e.Parameter)));
            Loaded += (s, e) => { if (!LoadedInstances.Contains(this)) LoadedInstances.Add(this); };
            Unloaded += (s, e) => LoadedInstances.Remove(this);
        }

        /// <summary>
        /// The host's content, disabled while a dialog is open (so the keyboard cannot reach the
        /// page behind it), with a dimming layer above it that holds the dialog in a white card.
        /// </summary>
        private static ControlTemplate BuildTemplate()
        {
            var root = new FrameworkElementFactory(typeof(Grid));
            root.AppendChild(new FrameworkElementFactory(typeof(ContentPresenter), "HostContent"));

            var overlay = new FrameworkElementFactory(typeof(Border));
            overlay.SetValue(Border.BackgroundProperty, new SolidColorBrush(Color.FromArgb(0x80, 0, 0, 0)));
            overlay.SetBinding(VisibilityProperty, new Binding("IsOpen")
            {
                RelativeSource = RelativeSource.TemplatedParent,
                Converter = new BooleanToVisibilityConverter()
            });

            var card = new FrameworkElementFactory(typeof(Border));
            card.SetValue(Border.BackgroundProperty, Brushes.White);
            card.SetValue(Border.PaddingProperty, new Thickness(16));
            card.SetValue(HorizontalAlignmentProperty, HorizontalAlignment.Center);
            card.SetValue(VerticalAlignmentProperty, VerticalAlignment.Center);

            var dialog = new FrameworkElementFactory(typeof(ContentPresenter));
            dialog.SetBinding(ContentPresenter.ContentProperty, new Binding("DialogContent") { RelativeSource = RelativeSource.TemplatedParent });

            card.AppendChild(dialog);
            overlay.AppendChild(card);
            root.AppendChild(overlay);
            var template = new ControlTemplate(typeof(DialogHost)) { VisualTree = root };
            template.Triggers.Add(new Trigger { Property = IsOpenProperty, Value = true, Setters = { new Setter(IsEnabledProperty, false, "HostContent") } });
            return template;
        }

        public static DialogHost GetInstance(object dialogIdentifier)
        {
            foreach (DialogHost host in LoadedInstances)
            {
                if (Equals(host.Identifier, dialogIdentifier)) return host;
            }
            throw new InvalidOperationException("No loaded DialogHost has the Identifier " + dialogIdentifier);
        }

        /// <summary>
        /// Shows the content over the host and completes with the parameter it is closed with.
        /// </summary>
        public static Task<object> Show(object content, object dialogIdentifier)
        {
            DialogHost host = GetInstance(dialogIdentifier);
            if (host.IsOpen) throw new InvalidOperationException("The DialogHost is already open.");
            host.pending = new TaskCompletionSource<object>();
            host.DialogContent = content;
            host.IsOpen = true;
            return host.pending.Task;
        }

        public void InternalClose(object parameter)
        {
            IsOpen = false;
            DialogContent = null;
            TaskCompletionSource<object> closing = pending;
            pending = null;
            closing?.TrySetResult(parameter);
        }
    }
}
