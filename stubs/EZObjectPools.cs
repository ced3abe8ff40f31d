// Stand-in for the EZObjectPools asset: src/ imports the namespace but uses nothing from it. A
// namespace reaches another assembly only with a type in it, hence the internal placeholder.
namespace EZObjectPools {
    internal static class Placeholder { }
}
