/*
 * Reads the given text aloud through a single synchronous call.
 */
namespace CyreTo.Contracts.Services.General
{
    public interface ITextToSpeech
    {
        void ReadText(string text);
    }
}
