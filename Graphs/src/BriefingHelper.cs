public class BriefingHelper
{
    public static string NormalButtonSprite
    {
        get
        {
            // Off iPhone resolutions, the background depends on the current player's team, so
            // Players must already have an instance.
            if (!PlatformHelper.Iphone)
            {
                return "IF_OotD_left_panel_button_UP";
            }
            return "briefing_i4_button_UP_@2x";
        }
    }

    public static string PressedButtonSprite
    {
        get
        {
            if (!PlatformHelper.Iphone)
            {
                return "IF_OotD_left_panel_button_DOWN";
            }
            return "briefing_i4_button_DOWN_@2x";
        }
    }

    public static string BkgSprite
    {
        get
        {
            if (!PlatformHelper.Iphone)
            {
                // Gives "IF_OotD_panel_allied" or "IF_OotD_panel_axis".
                return "IF_OotD_panel_" + (SingletonComponent<Players>.Instance.CurrentPlayer.Team == Team.Allied ? "allied" : "axis");
            }
            return "briefing_i4_background_@2x";
        }
    }
}
