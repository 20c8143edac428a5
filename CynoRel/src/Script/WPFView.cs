/*
 * Parses XAML markup into an object with XamlReader. When a model is given, the model's Control
 * becomes the element's DataContext. The string-only GetControl stores the markup in Content, the
 * result in Control and the message in Error, and throws on failure. The overloads that take a
 * model catch that exception and return null.
 */
using System;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Markup;

namespace CynoRel.Script
{
    public class WPFView : IScript
    {
        /// <summary>
        /// A markup error stays in Error, so a skin with bad markup can still be opened and mended.
        /// </summary>
        public WPFView(string script)
        {
            try
            {
                GetControl(script);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Stores the new markup and then builds and binds it.
        /// </summary>
        public object GetControl(string script, ICScript model)
        {
            Content = script;

            return GetControl(model);
        }

        public object GetControl(bool selectModel, ICScript model)
        {
            // Has the model create its class instance first, so the element is bound to a fresh
            // object.
            model.GetControl(model.ClassName);

            return GetControl(model);

        }

        public object GetControl(ICScript model)
        {
            try
            {
                // Parses Content again on each call, so each result is a new element. A failed
                // parse throws and lands in the catch below.
                if (GetControl(Content) == null || !string.IsNullOrEmpty(Error))
                    return null;

                var element = Control as FrameworkElement;

                if (model != null && model.Control != null)
                {
                    element.DataContext = model.Control;
                }

                return element;
            }
            catch (Exception ex)
            {
                Error = ex.Message;
            }

            return null;
        }

        public virtual object GetControl(string wPFscript)
        {
            Content = wPFscript;

            Error = string.Empty;

            Control = null;

            try
            {
                Control = XamlReader.Load(new MemoryStream(GetBytes(Content)));
            }
            catch (Exception ex)
            {
                // Error is set before the throw so callers that catch can still read the message;
                // Control stays null.
                throw new Exception(Error = ex.Message, ex);
            }

            return Control;
        }

        /// <summary>
        /// UTF-8 encoding, the markup's default, so every character is kept. Null or empty gives an
        /// empty array, which makes XamlReader throw.
        /// </summary>
        private byte[] GetBytes(string txt)
        {
            UTF8Encoding encoding = new UTF8Encoding();

            if (!string.IsNullOrEmpty(txt))
                return encoding.GetBytes(txt);

            return new byte[0];
        }

        public string Content { get; private set; }

        public object Control { get; private set; }


        public virtual string Error { get; private set; }
    }
}
