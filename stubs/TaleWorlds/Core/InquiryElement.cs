// Plain stand-in for the host game (TaleWorlds engine), written from the module's callers.
namespace TaleWorlds.Core
{
    public class InquiryElement
    {
        public InquiryElement(object identifier, string title, ImageIdentifier imageIdentifier)
            : this(identifier, title, imageIdentifier, true, null)
        {
        }

        public InquiryElement(object identifier, string title, ImageIdentifier imageIdentifier, bool isEnabled, string hint)
        {
            Identifier = identifier;
            Title = title;
            ImageIdentifier = imageIdentifier;
            IsEnabled = isEnabled;
            Hint = hint;
        }

        public object Identifier { get; }

        public string Title { get; }

        public ImageIdentifier ImageIdentifier { get; }

        public bool IsEnabled { get; }

        public string Hint { get; }
    }
}
