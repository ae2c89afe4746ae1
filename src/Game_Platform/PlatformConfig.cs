/*
 * Translates an integer code into a fixed uppercase label through one static switch. Codes 1
 * through 102 each map to exactly one label with no gaps. Every other int, including 0 and
 * negatives, yields string.Empty. There is no state and no setup, so the method can be called at
 * any time. The numbers are the contract: renumbering a case changes the label every caller
 * receives for that value.
 */
namespace Game_Platform
{
    public class PlatformConfig
    {
        /// <summary>
        /// Returns the literal of the first matching case and throws nothing for out-of-range
        /// input. For example, reason 25 returns LOTTERY_GENERAL, while reason 103 falls through to
        /// default. Callers that must tell a known code from an unknown one should test the result
        /// for an empty string, not null.
        /// </summary>
        public static string GetCoinReasonName(int reason)
        {
            switch (reason)
            {
                case 1:
                    return "SELL_ITEM";
                case 2:
                    return "NEW_PLAYER";
                case 3:
                    return "SWEEP_COPY";
                case 4:
                    return "RESET_COPY";
                case 5:
                    return "SELL_EQUIP";
                case 6:
                    return "IMPROVE_STAR";
                case 7:
                    return "IMPROVE_STAGE";
                case 8:
                    return "IMPROVE_SKILL";
                case 9:
                    return "FEED_EXP";
                // Codes 10 and 12 pair ENTER_COPY with FINISH_COPY, with 11 between them, so a new
                // label needs its own unused number rather than a shift of these.
                case 10:
                    return "ENTER_COPY";
                case 11:
                    return "FAILED_RETURN_STAMINA";
                case 12:
                    return "FINISH_COPY";
                case 13:
                    return "EQUIP_IMPROVE_STAGE";
                case 14:
                    return "GM";
                case 15:
                    return "ITEM_BLEND";
                case 16:
                    return "EQUIP_LEVEL";
                case 17:
                    return "TAKE_ATTACH";
                case 18:
                    return "XINWU_BREAKUP";
                case 19:
                    return "BUY_FROM_SHOP";
                case 20:
                    return "BUY_FROM_QSHOP";
                case 21:
                    return "REFRESH_SHOP";
                case 22:
                    return "OPEN_QSHOP_SLOT";
                case 23:
                    return "EQUIP_BREAKUP";
                // Labels are returned exactly as spelled here, for example DINNING for 24 and
                // CHAT_WORLD_SPEEK for 99, so any code comparing against these strings must use
                // the same text.
                case 24:
                    return "DINNING";
                // Codes 25, 26 and 27, together with 101 further down, are the four LOTTERY_
                // labels, so the group is not contiguous.
                case 25:
                    return "LOTTERY_GENERAL";
                case 26:
                    return "LOTTERY_SENIOR";
                case 27:
                    return "LOTTERY_TEN_SENIOR";
                case 28:
                    return "ACHIEVE_TAKE_AWARD";
                case 29:
                    return "ZHAOCAI";
                case 30:
                    return "ACTIVITY_TAKE_AWARD";
                case 31:
                    return "COPY_DROP";
                case 32:
                    return "BUY_FROM_ARENASHOP";
                case 33:
                    return "BUY_STAMINA";
                case 34:
                    return "BUY_VIGOR";
                case 35:
                    return "NATURE_RECOVER";
                case 36:
                    return "LEVELUP";
                case 37:
                    return "WUJIANG_BLEND";
                case 38:
                    return "MULTI_EQUIP_LEVEL";
                case 39:
                    return "REFRESH_ARENA_SHOP";
                case 40:
                    return "REFRESH_JIANGHUN_SHOP";
                case 41:
                    return "BUY_FROM_JIANGHUNSHOP";
                case 42:
                    return "EQUIP_BLEND";
                case 43:
                    return "BUY_SKILL_POINT";
                case 44:
                    return "CHANGE_NAME";
                case 45:
                    return "IMPROVE_ZHENFA";
                case 46:
                    return "OPEN_ZHENFA";
                case 47:
                    return "WORSHIP";
                case 48:
                    return "CREATE_GUILD";
                case 49:
                    return "TAKE_WORSHIP_REWARD";
                case 50:
                    return "ENTER_MOJIN";
                case 51:
                    return "FINISH_MOJIN";
                case 52:
                    return "FINISH_WORLD_BOSS";
                case 53:
                    return "WORLD_BOSS_ENHANCE_ATK";
                case 54:
                    return "EVOLVING_HORSE";
                case 55:
                    return "BLEND_HORSE";
                case 56:
                    return "SELL_HORSE";
                case 57:
                    return "FINISHED_ARENA_FIGHT";
                case 58:
                    return "IMPROVE_DRAGON";
                case 59:
                    return "GUIDE";
                case 60:
                    return "RAID_LOST_ITEM";
                case 61:
                    return "GAIN_FROM_MANOR";
                case 62:
                    return "APPLY_SAFE_TIME";
                case 63:
                    return "RAID_OBTAIN";
                // Codes 64 through 73 all return labels beginning with MANOR_, but 61 returns
                // GAIN_FROM_MANOR, which a MANOR_ prefix test on the result would miss.
                case 64:
                    return "MANOR_IMPROVE_GUANSHU";
                case 65:
                    return "MANOR_IMPROVE_NONGTIAN";
                case 66:
                    return "MANOR_IMPROVE_GONGFANG";
                case 67:
                    return "MANOR_IMPROVE_SHUISI";
                case 68:
                    return "MANOR_IMPROVE_YELIANSUO";
                case 69:
                    return "MANOR_IMPROVE_YAOFANG";
                case 70:
                    return "MANOR_IMPROVE_SHANGBU";
                case 71:
                    return "MANOR_BUY_FROM_SHANGBU";
                case 72:
                    return "MANOR_ACCEPT_TASK";
                case 73:
                    return "MANOR_FINISH_TASK";
                case 74:
                    return "ITEM_USE";
                case 75:
                    return "DAILY_SIGNIN";
                case 76:
                    return "DAILY_SIGNIN_VIP_DOUBLE";
                case 77:
                    return "RAID_FIGHTING";
                case 78:
                    return "TOC_TAKE_BAOXIANG";
                case 79:
                    return "ARENA_FIGHTING";
                case 80:
                    return "EAT_HORSE";
                case 81:
                    return "REFRESH_TOC_SHOP";
                case 82:
                    return "BUY_FROM_TOCSHOP";
                case 83:
                    return "TOC_WIN_THE_FIGHT";
                case 84:
                    return "BUY_ARENA_TIMES";
                case 85:
                    return "EQUIP_PUTON";
                case 86:
                    return "EQUIP_BLEND_AND_PUTON";
                case 87:
                    return "HORSE_LEVEL";
                case 88:
                    return "MULTI_HORSE_LEVEL";
                case 89:
                    return "BUY_RAID_TIMES";
                case 90:
                    return "GET_QIYU_AWARD";
                case 91:
                    return "RECALL_WUJIANG_AWARD";
                case 92:
                    return "OPEN_QIYU_AWARD";
                case 93:
                    return "FIGHT_WORLD_BOSS";
                case 94:
                    return "FIGHT_TOC";
                case 95:
                    return "ENTER_NANMAN";
                case 96:
                    return "FINISH_NANMAN";
                // FINISH_LEIZHUAN takes 97 and ENTER_LEIZHUAN takes 98, the reverse of the
                // ENTER-then-FINISH order at 50/51 and 95/96, so never derive one code from the
                // other by adding or subtracting one.
                case 97:
                    return "FINISH_LEIZHUAN";
                case 98:
                    return "ENTER_LEIZHUAN";
                case 99:
                    return "CHAT_WORLD_SPEEK";
                case 100:
                    return "ARENA_RESET_TIME";
                case 101:
                    return "LOTTERY_TEN_GENARAL";
                // 102 is the highest mapped code. A new label needs a new case before default, or
                // its code keeps returning an empty string.
                case 102:
                    return "GET_SEVENDAY_AWARD";
                // Catches 0, negatives and anything above 102. Returning string.Empty rather than
                // null lets callers log or concatenate the result without a null check.
                default:
                    return string.Empty;
            }
        }
    }
}
