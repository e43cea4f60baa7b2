/*
 * Answers two yes/no questions for automatic play by reading game state, and keeps no state of its
 * own. isAvailable is true when any of three dungeon buff hot times is running. It is also true
 * when either monthly shop purchase still has a reward expiry later than server time. isWorking is
 * true only when the wave option is active and the current battle's area has a LIMIT_DAYS of zero.
 * The wave option's Enter calls back into isAvailable, so the two classes depend on each other.
 */
namespace AutomaticDef
{
    public class Service
    {
        public static bool isAvailable
        {
            get
            {
                var types = new ECompletionType[]
                {
                    ECompletionType.BuffDungeonGold,
                    ECompletionType.BuffDungeonUserExp,
                    ECompletionType.BuffDungeonCharacterExp
                };

                // Returns at the first running hot time, so the monthly checks run only when none
                // of the three buffs is on.
                for (int i = 0, max = types.Length; i < max; ++i)
                {
                    if (HotTime.isExist(types[i]))
                    {
                        return true;
                    }
                }

                var monthies = new DataShop.eShopID[] 
                {
                    DataShop.eShopID.MONTHLY,
                    DataShop.eShopID.MONTHLY_PREMIUM
                };

                for (int i = 0, max = monthies.Length; i < max; ++i)
                {
                    var data = Root.Instance.UserInfo.GetMonthlyInfo((uint)monthies[i]);
                    if (data != null)
                    {
                        // rewardExpiredTime goes through DateTime.Parse, so a malformed string
                        // throws from this getter; a remaining span of exactly zero counts as
                        // expired.
                        System.TimeSpan shopTime = System.DateTime.Parse(data.rewardExpiredTime) - TimeHelper.GetServerCurrentTime();
                        if (shopTime > System.TimeSpan.Zero)
                        {
                            return true;
                        }
                    }
                }

                return false;
            }
        }

        public static bool isWorking
        {
            get
            {
                if (Option.instance.wave.active)
                {
                    var info = GameDataManager.Instance.GetBattleInfo();
                    if (info != null)
                    {
                        var area = info.DataDungeon.GetBATTLEAREA_ID();
                        if (area != null)
                        {
                            // A null anywhere along the chain, whether no battle info or no area,
                            // yields false instead of throwing.
                            return area.GetLIMIT_DAYS() == 0;
                        }
                    }
                }

                return false;
            }
        }
    }
}
