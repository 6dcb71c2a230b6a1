/*
 * Small static lookups between enum values, asset names and time units.
 */
using System;

public static class Conversion
{
    public static TooltipType GetTooltipTypeFromName(string name)
    {
        TooltipType type = TooltipType.NONE;

        // Every value is tried, so when several enum names appear in the name the last in
        // declaration order wins. Matching is case-sensitive against the lowercased enum name, and
        // no match leaves NONE.
        foreach (TooltipType tooltipType in Enum.GetValues(typeof(TooltipType)))
        {
            if (name.Contains(tooltipType.ToString().ToLower()))
            {
                type = tooltipType;
            }
        }

        return type;
    }

    public static string GetPowerupNameFromType(PowerupType type)
    {
        // Types without a case return an empty string.
        string ret = string.Empty;

        switch (type)
        {
            case PowerupType.Rainbow:
                ret = "powerup_rainbow";
                break;
            case PowerupType.Bomb:
                ret = "powerup_bomb";
                break;
            case PowerupType.Shield:
                ret = "powerup_shield";
                break;
            case PowerupType.Freeze:
                ret = "powerup_freeze";
                break;
        }

        return ret;
    }

    public static int MinutesToSeconds(int minutes)
    {
        return minutes * 60;
    }

    public static float MinutesToSeconds(float minutes)
    {
        return minutes * 60;
    }
}
