// Namespaces the game's files import; nothing is in them yet.
namespace IxmeRen.Effects
{
    internal static class NamespaceDoc { }
}

namespace IxmeRen.ActiveEffects
{
    internal static class NamespaceDoc { }
}

namespace Valvozo.ActiveEffects
{
    internal static class NamespaceDoc { }
}

namespace Valvozo.Items
{
    internal static class NamespaceDoc { }
}
