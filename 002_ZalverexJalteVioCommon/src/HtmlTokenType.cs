/*
 * Enumerates HTML token kinds: tag starts and ends, equal sign, name, atom, text, comment and EOF.
 */
namespace Zalverex.JalteVio.Common
{
    internal enum HtmlTokenType
    {
        OpeningTagStart,
        ClosingTagStart,
        TagEnd,
        EmptyTagEnd,

        EqualSign,
        Name,
        Atom,
        Text,
        Comment,

        EOF,
    }
}
