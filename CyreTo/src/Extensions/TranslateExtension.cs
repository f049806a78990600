using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace CyreTo.Extensions
{
    /// <summary>
    /// {tr:Translate Key} or {tr:Translate Text=Key}: the AppResources string for the current
    /// culture (Resources.Culture), or the key itself when there is none.
    /// </summary>
    [ContentProperty("Text")]
    public class TranslateExtension : IMarkupExtension
    {
        public string Text { get; set; }

        public object ProvideValue(IServiceProvider serviceProvider)
        {
            if (Text == null)
            {
                return string.Empty;
            }

            return AppResources.Resources.ResourceManager.GetString(Text, AppResources.Resources.Culture) ?? Text;
        }
    }
}
