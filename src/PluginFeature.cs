/*
 * Names of the licensable features; ExpiryOf looks them up by their exact enum name text.
 */
namespace BridaTro.Contracts;

public enum PluginFeature
{
    SOLID,
    CAM,
    SOP,
    LOADCONT,
}
