// Stand-in for FFImageLoading's CachedImage: a plain Xamarin.Forms Image that also takes the
// loading placeholder and downsampling settings (no cache of its own).
using Xamarin.Forms;

namespace FFImageLoading.Forms
{
    public class CachedImage : Image
    {
        public ImageSource LoadingPlaceholder { get; set; }

        public bool DownsampleToViewSize { get; set; }
    }
}
