// Plug-in stand-in (Stan's Assets UnionAssets.FLE): PanelVIP.cs only names the namespace in a using.
namespace UnionAssets.FLE { }
