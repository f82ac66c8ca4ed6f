/*
 * Names six theme variants as enum values, numbered 0 to 5 in declaration order.
 */
namespace DRADETO.ERP.UI.Desktop.Extensions;

public enum AppThemeVariant
{
    SoftSlate,
    WarmIvory,
    SubtleBrand,
    HighContrast,
    PureWhite,
    LegacyTinted
}
