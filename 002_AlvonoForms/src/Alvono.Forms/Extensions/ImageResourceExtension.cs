/*
 * XAML markup extension that turns its Source text into an image loaded from an embedded resource
 * of the assembly given to Init, so Init must run before any markup using it is evaluated.
 */
using System;
using System.Reflection;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Alvono.Forms.Extensions
{
    [ContentProperty(nameof(Source))]
    public class ImageResourceExtension : IMarkupExtension
    {
        /// <summary>
        /// Shared by every instance and null until Init is called.
        /// </summary>
        private static Assembly Assembly;
        public string Source { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Source == null)
            {
                return null;
            }

            var imageSource = ImageSource.FromResource(Source, Assembly);

            return imageSource;
        }

        public static void Init(Assembly assembly)
        {
            Assembly = assembly;
        }
    }
}
