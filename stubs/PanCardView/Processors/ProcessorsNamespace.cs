// Stand-in for PanCardView's PanCardView.Processors namespace, which the app names in using
// directives and an xmlns but takes no member from.
namespace PanCardView.Processors
{
    internal static class ProcessorsNamespace
    {
    }
}
