namespace Bannerlord.UIExtenderEx{}
