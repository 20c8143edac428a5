/*
 * Lets a PasswordBox's text take part in data binding through an attached Password property,
 * because the box's own Password property is not bindable. Setting Attach to true subscribes to
 * the box's PasswordChanged event, which copies the typed text into the attached property. Changes
 * made to the attached property are pushed back into the box. A private IsUpdating flag marks the
 * box-to-property direction, so the property-to-box direction does not write the same text back
 * into the box.
 */
using System.Windows;
using System.Windows.Controls;

namespace QuaraRex.Helper
{
    public static class PasswordHelper
    {
        public static readonly DependencyProperty PasswordProperty =
                        DependencyProperty.RegisterAttached("Password",
                        typeof(string), typeof(PasswordHelper),
                        new FrameworkPropertyMetadata(string.Empty, OnPasswordPropertyChanged));

        public static readonly DependencyProperty AttachProperty =
            DependencyProperty.RegisterAttached("Attach",
            typeof(bool), typeof(PasswordHelper), new PropertyMetadata(false, Attach));

        /// <summary>
        /// Private flag that is true only while PasswordChanged is copying the box's text outward.
        /// </summary>
        private static readonly DependencyProperty IsUpdatingProperty =
               DependencyProperty.RegisterAttached("IsUpdating", typeof(bool),
               typeof(PasswordHelper));

        public static void SetAttach(DependencyObject dp, bool value)
        {
            dp.SetValue(AttachProperty, value);
        }

        public static bool GetAttach(DependencyObject dp)
        {
            return (bool)dp.GetValue(AttachProperty);
        }

        public static string GetPassword(DependencyObject dp)
        {
            return (string)dp.GetValue(PasswordProperty);
        }

        public static void SetPassword(DependencyObject dp, string value)
        {
            dp.SetValue(PasswordProperty, value);
        }

        private static bool GetIsUpdating(DependencyObject dp)
        {
            return (bool)dp.GetValue(IsUpdatingProperty);
        }

        private static void SetIsUpdating(DependencyObject dp, bool value)
        {
            dp.SetValue(IsUpdatingProperty, value);
        }

        private static void OnPasswordPropertyChanged(
                                  DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The handler is unhooked first so that assigning passwordBox.Password below does not
            // raise PasswordChanged back into this helper; the += afterwards restores it.
            passwordBox.PasswordChanged -= PasswordChanged;

            if (!GetIsUpdating(passwordBox))
            {
                passwordBox.Password = (string)e.NewValue;
            }
            // The handler is re-added even when Attach was never set, so any change to the
            // attached Password also starts the box-to-property sync.
            passwordBox.PasswordChanged += PasswordChanged;
        }

        private static void Attach(
            DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            if (!(sender is PasswordBox passwordBox))
                return;

            // Attach changes add or remove the subscription: a change from true to false removes
            // it and a change from false to true adds it; targets that are not PasswordBox are
            // ignored.
            if ((bool)e.OldValue)
            {
                passwordBox.PasswordChanged -= PasswordChanged;
            }

            if ((bool)e.NewValue)
            {
                passwordBox.PasswordChanged += PasswordChanged;
            }
        }

        private static void PasswordChanged(object sender, RoutedEventArgs e)
        {
            PasswordBox passwordBox = sender as PasswordBox;
            // The flag is set around SetPassword so that OnPasswordPropertyChanged sees it and
            // skips assigning the same text back to the box.
            SetIsUpdating(passwordBox, true);
            SetPassword(passwordBox, passwordBox.Password);
            SetIsUpdating(passwordBox, false);
        }

    }
}
