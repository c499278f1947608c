// Placeholders for plug-in namespaces the game imports with `using` but takes nothing from (SimpleJSON, fastJSON
// spelled FastJSON, Prime31's P31.* and P31RestKit, BansheeGz BG Curve, Banshee, TNet's TNetUnityProxy): one empty
// type each, only so the `using` lines resolve.
namespace SimpleJSON { public static class NamespacePlaceholder { } }
namespace FastJSON { public static class NamespacePlaceholder { } }
namespace P31.Utilities { public static class NamespacePlaceholder { } }
namespace P31.Utility { public static class NamespacePlaceholder { } }
namespace P31.Core { public static class NamespacePlaceholder { } }
namespace P31RestKit { public static class NamespacePlaceholder { } }
namespace BansheeGz.BGSpline.Components { public static class NamespacePlaceholder { } }
namespace Banshee.Controllers { public static class NamespacePlaceholder { } }
namespace TNetUnityProxy { public static class NamespacePlaceholder { } }
