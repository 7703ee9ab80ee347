/*
 * Enumerations of control kinds and current modes, each with one value.
 */
namespace UGASingleControl
{
    public enum ControlType { UGA };

    public enum CurrentModeType { none };
}
