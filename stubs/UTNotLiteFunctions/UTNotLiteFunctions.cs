// Stand-in for the namespace UTNotLiteFunctions of an unidentified asset: a script imports it
// (`using UTNotLiteFunctions;`) but uses none of its types. C# only knows a namespace that declares
// a type, so this placeholder type exists to make the namespace; nothing uses it.
namespace UTNotLiteFunctions
{
	internal static class NamespacePlaceholder { }
}
