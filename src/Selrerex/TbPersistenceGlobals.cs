/*
 * Builds the typed persistence tree used by the game. The globals create the prefs root on demand
 * and apply bought products to the current user. The prefs root, each user and each user-level
 * keep their children in typed fields, which the base classes reach through the On hooks, so the
 * typed properties can cast the base values back. User prefs hold the coin balance, the free-coin
 * refill timer and achievement bookkeeping, and write each value under a prefix plus its field
 * name. Coin changes persist through TbGlobals.Prefs, either by SaveForced at once or by SetDirty.
 */
using UnityEngine;
using System;

using Union.Session;
using Union.Services;
using Union.Common;

namespace Selrerex
{
    public class TbPersistenceGlobals : PersistenceGlobals
    {
        /// <summary>
        /// Filled by OnGettingPrefs on the first request, so it is not null after prefs have been
        /// asked for.
        /// </summary>
        public TbPersistencePrefs TbPrefs = null;
        /// <summary>
        /// Handed to the base unchanged, so it stays null unless assigned elsewhere.
        /// </summary>
        public TbPersistencePurchaserProduct[] TbPurchaserProducts = null;

        public bool xDebugInfosIsInQuestion = false;
        public bool xAutoplayerOn = false;
        public float xAutoplayerTimeScale = 1.0f;

        public TbPersistenceGlobals()
            : base()
        {
        }

        /// <summary>
        /// Creates the root once and returns that same object on later calls.
        /// </summary>
        public override PersistencePrefs OnGettingPrefs()
        {
            if (this.TbPrefs == null)
            {
                this.TbPrefs = new TbPersistencePrefs();
            }
            return this.TbPrefs;
        }

        protected override PersistencePurchaserProduct[] OnGettingPurchaserProducts()
        {
            return this.TbPurchaserProducts;
        }

        /// <summary>
        /// Applies a bought product to TbGlobals.Prefs.CurrentUser and saves at once, so the change
        /// is written before true is returned. Products of other classes, and any Type the switch
        /// does not list, go to the base handler. Example: a Coins product with Number 5, bought by
        /// a user with 2 paid coins, leaves 7 paid coins.
        /// </summary>
        protected override bool OnPurchaserProductIsPurchased(PersistencePurchaserProduct product)
        {
            if (product is TbPersistencePurchaserProduct)
            {
                TbPersistencePurchaserProduct tbPersistencePurchaserProduct = (TbPersistencePurchaserProduct)product;
                switch (tbPersistencePurchaserProduct.Type)
                {
                    case TbPersistencePurchaserProduct.ItemTypes.Coins:
                        TbGlobals.Prefs.CurrentUser.PaidCoinsNumber += tbPersistencePurchaserProduct.Number;
                        TbGlobals.Prefs.SaveForced();
                        return true;

                    case TbPersistencePurchaserProduct.ItemTypes.UnlimitedCoins:
                        TbGlobals.Prefs.CurrentUser.IsUnlimitedCoins = true;
                        TbGlobals.Prefs.SaveForced();
                        return true;
                }
            }
            return base.OnPurchaserProductIsPurchased(product);
        }

        /// <summary>
        /// Typed views of the base statics. Each is a direct cast, so it passes null through but
        /// throws InvalidCastException if the base holds another type; the three properties below
        /// work the same way.
        /// </summary>
        public static new TbPersistencePrefs CurrentPrefs
        {
            get
            {
                return (TbPersistencePrefs)PersistenceGlobals.CurrentPrefs;
            }
        }

        public static new TbPersistenceUserPrefs CurrentUserPrefs
        {
            get
            {
                return (TbPersistenceUserPrefs)PersistenceGlobals.CurrentUserPrefs;
            }
        }

        public static new TbLevelSource CurrentLevelSource
        {
            get
            {
                return (TbLevelSource)PersistenceGlobals.CurrentLevelSource;
            }
        }

        public static new TbPersistenceUserLevelPrefs CurrentUserLevelPrefs
        {
            get
            {
                return (TbPersistenceUserLevelPrefs)PersistenceGlobals.CurrentUserLevelPrefs;
            }
        }
    }

    /// <summary>
    /// Product entry whose Type picks the effect in OnPurchaserProductIsPurchased. Number is the
    /// coin count for Coins and is not read for UnlimitedCoins.
    /// </summary>
    [Serializable]
    public class TbPersistencePurchaserProduct : PersistencePurchaserProduct
    {
        public enum ItemTypes
        {
            Coins,
            UnlimitedCoins,
        }

        public TbPersistencePurchaserProduct.ItemTypes Type;
        public int Number = 1;
    }

    /// <summary>
    /// Prefs root that keeps the default user, the users and the levels in Tb-typed fields, handing
    /// them to the base through the overridden hooks.
    /// </summary>
    [Serializable]
    public class TbPersistencePrefs : PersistencePrefs
    {
        public TbPersistenceUserPrefs TbDefaultUserPrefs = null;
        public TbPersistenceUserPrefs[] TbUsersPrefs = null;
        public TbPersistenceLevelPrefs[] TbLevelsPrefs = null;

        public TbPersistencePrefs()
            : base()
        {
        }

        public new TbPersistenceUserPrefs DefaultUser
        {
            get
            {
                return (TbPersistenceUserPrefs)base.DefaultUser;
            }
        }

        public new TbPersistenceUserPrefs CurrentUser
        {
            get
            {
                return (TbPersistenceUserPrefs)base.CurrentUser;
            }
        }

        /// <summary>
        /// The cast holds when base.Users returns the array from OnGettingUsers, whose field can
        /// only hold TbPersistenceUserPrefs arrays; Levels relies on the same rule.
        /// </summary>
        public new TbPersistenceUserPrefs[] Users
        {
            get
            {
                return (TbPersistenceUserPrefs[])base.Users;
            }
        }

        public new TbPersistenceLevelPrefs[] Levels
        {
            get
            {
                return (TbPersistenceLevelPrefs[])base.Levels;
            }
        }

        /// <summary>
        /// Creates the default user once and returns that same object on later calls.
        /// </summary>
        protected override PersistenceUserPrefs OnGettingDefaultUser()
        {
            if (this.TbDefaultUserPrefs == null)
            {
                this.TbDefaultUserPrefs = new TbPersistenceUserPrefs();
            }
            return this.TbDefaultUserPrefs;
        }

        /// <summary>
        /// Replaces the users array with a new one of newLength null slots; old entries are not
        /// copied here.
        /// </summary>
        protected override void OnNewUserPrefs(int newLength)
        {
            this.TbUsersPrefs = new TbPersistenceUserPrefs[newLength];
        }

        /// <summary>
        /// Gives an empty array instead of null, so callers always receive an array.
        /// </summary>
        protected override PersistenceUserPrefs[] OnGettingUsers()
        {
            if (this.TbUsersPrefs == null)
            {
                this.TbUsersPrefs = new TbPersistenceUserPrefs[0];
            }
            return this.TbUsersPrefs;
        }

        protected override void OnNewLevelPrefs(int newLength)
        {
            this.TbLevelsPrefs = new TbPersistenceLevelPrefs[newLength];
        }

        /// <summary>
        /// The parameterless overload builds one level entry, while the int overload replaces the
        /// whole array.
        /// </summary>
        protected override PersistenceLevelPrefs OnNewLevelPrefs()
        {
            return new TbPersistenceLevelPrefs();
        }

        protected override PersistenceLevelPrefs[] OnGettingLevel()
        {
            if (this.TbLevelsPrefs == null)
            {
                this.TbLevelsPrefs = new TbPersistenceLevelPrefs[0];
            }
            return this.TbLevelsPrefs;
        }

        public override void OnPrefsIsSaving(string prefix)
        {
            base.OnPrefsIsSaving(prefix);
        }

        public override void OnPrefsIsLoading(string prefix)
        {
            base.OnPrefsIsLoading(prefix);
        }
    }

    [Serializable]
    public class TbPersistenceLevelPrefs : PersistenceLevelPrefs
    {
        public TbPersistenceLevelPrefs()
            : base()
        {
        }

        public override void OnPrefsIsSaving(string prefix)
        {
            base.OnPrefsIsSaving(prefix);
        }

        public override void OnPrefsIsLoading(string prefix)
        {
            base.OnPrefsIsLoading(prefix);
        }

        public override void OnLevelIsClearing()
        {
            base.OnLevelIsClearing();
        }
    }

    /// <summary>
    /// Per-user state: coins split into paid and free, the free-coin refill timer, achievement
    /// bookkeeping, two mode switches and a stored random state. Each is written and read under
    /// prefix plus field name.
    /// </summary>
    [Serializable]
    public class TbPersistenceUserPrefs : PersistenceUserPrefs
    {
        public TbPersistenceUserLevelPrefs[] PeLevelsPrefs = null;
        public bool IsUnlimitedCoins = false;
        public int PaidCoinsNumber = 0;
        /// <summary>
        /// New users start with 3 free coins and no paid ones.
        /// </summary>
        public int FreeCoinsNumber = 3;
        public int DisplayedCoinsNumber = -1;

        /// <summary>
        /// Whole-number time of the last free coin, taken from Toolkit.CurrentDateTime and rounded
        /// up. -1 means none has been recorded, which makes TimeToNextFreeCoin return 0.
        /// </summary>
        public int LastFreeCoinDateTime = -1;
        /// <summary>
        /// Index into TbGlobals.Current.TimesToNextFreeCoin that picks the current wait. The
        /// IsFreeCoin setter raises it, and TimeToNextFreeCoin lowers it once waits have passed,
        /// down to -1.
        /// </summary>
        public int LastFreeCoinIndexInList = -1;
        public int[] GeneralRandomState = new int[0];

        public bool IsFamilyMode = false;
        public bool IsFastAnimationMode = false;

        public bool IsEarnedFB = false;

        public int AchivementsPlayedConsecutivelyDaysCounter = 0;
        public int AchivementsPlayedLastYearsAndDays = 0;
        public int AchivementsMaskForEarnedCoins = 0;

        public bool xCheat3aCoins = false;
        public bool xCheat3bCoins = false;
        public bool xCheat5Coins = false;
        public bool xCheat7Coins = false;
        public bool xCheat10Coins = false;

        public TbPersistenceUserPrefs()
            : base()
        {
        }

        /// <summary>
        /// Single bits 9, 10 and 11 (512, 1024 and 2048), so AllAchivements is 3584. The enum has
        /// no Flags attribute.
        /// </summary>
        public enum Achivements
        {
            None = 0,
            PlayedConsecutivelyDays_3 = 1 << 9,
            PlayedConsecutivelyDays_7 = 1 << 10,
            GotLives_9 = 1 << 11,
            AllAchivements = PlayedConsecutivelyDays_3 | PlayedConsecutivelyDays_7 | GotLives_9
        }

        public int AllCoinsNumber
        {
            get
            {
                return this.PaidCoinsNumber + this.FreeCoinsNumber;
            }
        }

        /// <summary>
        /// False only when the total is zero or below and coins are not unlimited.
        /// </summary>
        public bool IsUseableCoins
        {
            get
            {
                if (this.AllCoinsNumber <= 0 && this.IsUnlimitedCoins == false)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// A free coin is due unless coins are unlimited or paid plus free already reach
        /// FreeCoinsMax. Example: with a max of 3, 1 paid coin and 2 free coins give false.
        /// </summary>
        public bool IsFreeCoin
        {
            get
            {
                if (this.IsUnlimitedCoins == true)
                {
                    return false;
                }
                if (this.AllCoinsNumber >= TbGlobals.Current.FreeCoinsMax)
                {
                    return false;
                }
                return true;
            }
            set
            {
                // Only true has any effect, and only while free coins alone are below
                // FreeCoinsMax, which is a different test from the getter's total. Reading
                // TimeToNextFreeCoin may lower the index and save before the time is reset and the
                // index raised, so the +1 applies to the possibly lowered index. oldIndex holds
                // the value from before both changes for the log.
                if (value == true)
                {
                    if (this.FreeCoinsNumber < TbGlobals.Current.FreeCoinsMax)
                    {
                        this.FreeCoinsNumber += 1;
                        int oldIndex = this.LastFreeCoinIndexInList;
                        double oldTimeToNext = this.TimeToNextFreeCoin;

                        this.LastFreeCoinDateTime = (int)Math.Ceiling(Toolkit.CurrentDateTime);
                        this.LastFreeCoinIndexInList += 1;

                        if (TbGlobals.Current.xTimeTonNextFreeCoinDivider != 1.0d)
                        {
                            Debug.Log("TimeToNextFreeCoin: Free coin added, changed free coin index:" + this.LastFreeCoinIndexInList + ", from:" + oldIndex + ", timeToNext:" + oldTimeToNext);
                        }

                        TbGlobals.Prefs.SaveForced();
                    }
                }
                return;
            }
        }

        /// <summary>
        /// Time left until the next free coin, in the units of TimesToNextFreeCoin divided by
        /// xTimeTonNextFreeCoinDivider. It returns 0 when no coin was recorded, when the list is
        /// empty, or when the wait is over. Reading it can change and save LastFreeCoinIndexInList.
        /// </summary>
        public double TimeToNextFreeCoin
        {
            get
            {
                double lastFreeCoinDateTime = this.LastFreeCoinDateTime;
                if (lastFreeCoinDateTime < 0.0d)
                {
                    return 0.0d;
                }
                double timePassed = (int)Math.Ceiling(Toolkit.CurrentDateTime) - this.LastFreeCoinDateTime;

                int oldLastFreeCoinIndexInList = this.LastFreeCoinIndexInList;

                if (this.LastFreeCoinIndexInList < 0)
                {
                    this.LastFreeCoinIndexInList = 0;
                }
                double[] timesToNextFreeCoin = TbGlobals.Current.TimesToNextFreeCoin;

                // An empty list returns here, after an index below 0 may already have been set to
                // 0 without a save.
                if (timesToNextFreeCoin.Length <= 0)
                {
                    return 0.0d;
                }

                // Clamps to the last entry, so indexes past the end reuse the final wait.
                if (this.LastFreeCoinIndexInList >= timesToNextFreeCoin.Length)
                {
                    this.LastFreeCoinIndexInList = timesToNextFreeCoin.Length - 1;
                }
                double limitTime = timesToNextFreeCoin[this.LastFreeCoinIndexInList] / TbGlobals.Current.xTimeTonNextFreeCoinDivider;

                // Once the current wait has passed, each earlier wait is added in turn, and the
                // index steps down once for every further wait that has also elapsed, ending at -1
                // if all have. Example with waits [60, 120, 300], divider 1 and index 2: after 400
                // the limits are 300 then 420, so it stops with the index still 2. After 500 the
                // limits run 420 and 480, and the index ends at -1.
                if (timePassed >= limitTime)
                {
                    for (; ; )
                    {
                        int nextIndex = this.LastFreeCoinIndexInList - 1;
                        if (nextIndex < 0)
                        {
                            this.LastFreeCoinIndexInList -= 1;
                            break;
                        }

                        limitTime += timesToNextFreeCoin[nextIndex] / TbGlobals.Current.xTimeTonNextFreeCoinDivider;
                        if (timePassed < limitTime)
                        {
                            break;
                        }

                        this.LastFreeCoinIndexInList -= 1;
                    }

                    if (oldLastFreeCoinIndexInList != this.LastFreeCoinIndexInList)
                    {
                        if (TbGlobals.Current.xTimeTonNextFreeCoinDivider != 1.0d)
                        {
                            Debug.Log("TimeToNextFreeCoin: Changed free coin index:" + this.LastFreeCoinIndexInList + ", from:" + oldLastFreeCoinIndexInList + ", passedTime:" + timePassed + ",limitTime:" + limitTime);
                        }
                        TbGlobals.Prefs.SaveForced();
                    }
                    return 0.0d;
                }

                // Example: with waits [60, 120, 300], index 1 and 50 passed, 120 - 50 = 70 is
                // left.
                return limitTime - timePassed;
            }
        }        
     
        /// <summary>
        /// True only when an FBManager exists, FB is supported, the reward has not been earned,
        /// FreeCoinsForFBLogin is above 0 and coins are not unlimited.
        /// </summary>
        public bool IsFreeCoinsForFBLogin
        {
            get
            {
                if (TbGlobals.Current.FBManager == null || FBManager.IsFBSupported == false)
                {
                    return false;
                }
                if (this.IsEarnedFB == true || TbGlobals.Current.FreeCoinsForFBLogin <= 0)
                {
                    return false;
                }
                if (this.IsUnlimitedCoins == true)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// True when AchivementsMask from the base has any bit that is not yet in
        /// AchivementsMaskForEarnedCoins.
        /// </summary>
        public bool IsFreeCoinsForNewAchivements
        {
            get
            {
                if ((this.AchivementsMask & ~this.AchivementsMaskForEarnedCoins) == 0)
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// Spends free coins first and takes only the remainder from paid ones; when the total is
        /// short it returns false and changes nothing. Example: 2 free and 5 paid, spending 3,
        /// leaves 0 free and 4 paid. With unlimited coins nothing is deducted, but it still saves
        /// or marks dirty and returns true.
        /// </summary>
        public bool UseCoins(int coinsCounter, bool isSavingForced)
        {
            if (this.IsUnlimitedCoins == false)
            {
                if (this.AllCoinsNumber < coinsCounter)
                {
                    return false;
                }

                if (coinsCounter > this.FreeCoinsNumber)
                {
                    int paidNumber = coinsCounter - this.FreeCoinsNumber;

                    this.FreeCoinsNumber = 0;
                    this.PaidCoinsNumber -= paidNumber;
                    // After the total check above, the paid count cannot drop below 0 here.
                    if (this.PaidCoinsNumber < 0)
                    {
                        this.PaidCoinsNumber = 0;
                    }
                }
                else
                {
                    this.FreeCoinsNumber -= coinsCounter;
                }
            }

            // isSavingForced chooses an immediate save over only marking the prefs dirty.
            if (isSavingForced == true)
            {
                TbGlobals.Prefs.SaveForced();
            }
            else
            {
                TbGlobals.Prefs.SetDirty();
            }
            return true;
        }

        /// <summary>
        /// Does nothing unless IsFreeCoinsForFBLogin holds. Setting IsEarnedFB makes that check
        /// false afterwards, so a user gets the reward once.
        /// </summary>
        public void EarnFreeCoinsForFBLogin()
        {
            if (this.IsFreeCoinsForFBLogin == false)
            {
                return;
            }

            this.FreeCoinsNumber += TbGlobals.Current.FreeCoinsForFBLogin;
            this.IsEarnedFB = true;
            TbGlobals.Prefs.SaveForced();
        }

        /// <summary>
        /// Pays one free coin per achievement bit not yet rewarded, then marks the whole current
        /// mask as rewarded. Example: a mask of 512|2048 with 512 already rewarded leaves 2048 new,
        /// so 1 coin is paid and the earned mask becomes 2560.
        /// </summary>
        public int EarnFreeCoinsForNewAchievements()
        {
            int mask = this.AchivementsMask & ~this.AchivementsMaskForEarnedCoins;
            if (mask == 0)
            {
                return 0;
            }

            int count = Toolkit.BitCount(mask);
            this.AchivementsMaskForEarnedCoins = this.AchivementsMask;
            this.FreeCoinsNumber += count;

            TbGlobals.Prefs.SaveForced();
            return count;
        }

        /// <summary>
        /// After the base refresh the user is set to unlimited coins, so UseCoins stops deducting
        /// and both free-coin offers report false.
        /// </summary>
        public override void OnRefreshingAsCurrentUser()
        {
            base.OnRefreshingAsCurrentUser();
            this.IsUnlimitedCoins = true;
        }

        /// <summary>
        /// Enum.Parse here is case-sensitive. Unknown names give 0, and so does null, because
        /// ArgumentNullException derives from ArgumentException. A numeric string parses to that
        /// number.
        /// </summary>
        public override int OnGettingAchivementMask(string name)
        {
            try
            {
                return (int)Enum.Parse(typeof(TbPersistenceUserPrefs.Achivements), name);
            }
            catch (ArgumentException)
            {
                return 0;
            }
        }

        /// <summary>
        /// Enum.ToObject accepts any int. Without a Flags attribute, a value that is not a single
        /// member, such as 1536, prints as its digits, while 3584 prints AllAchivements.
        /// </summary>
        public override string OnGettingAchivementName(int mask)
        {
            try
            {
                TbPersistenceUserPrefs.Achivements achievement = (TbPersistenceUserPrefs.Achivements)Enum.ToObject(typeof(TbPersistenceUserPrefs.Achivements), mask);
                return achievement.ToString();
            }
            catch (ArgumentException)
            {
                return null;
            }
        }

        /// <summary>
        /// Replaces the level array with newLength null slots; the parameterless overload builds a
        /// single entry.
        /// </summary>
        protected override void OnNewLevelPrefs(int newLength)
        {
            this.PeLevelsPrefs = new TbPersistenceUserLevelPrefs[newLength];
        }

        protected override PersistenceUserLevelPrefs OnNewLevelPrefs()
        {
            return new TbPersistenceUserLevelPrefs();
        }

        protected override PersistenceUserLevelPrefs[] OnGettingLevelPrefs()
        {
            if (this.PeLevelsPrefs == null)
            {
                this.PeLevelsPrefs = new TbPersistenceUserLevelPrefs[0];
            }
            return this.PeLevelsPrefs;
        }

        /// <summary>
        /// Keys are prefix plus field name and must match those in OnPrefsIsLoading; renaming one
        /// leaves the old saved value unread.
        /// </summary>
        public override void OnPrefsIsSaving(string prefix)
        {
            base.OnPrefsIsSaving(prefix);
            this.SaveBool(prefix + "IsUnlimitedCoins", this.IsUnlimitedCoins);
            this.SaveInt(prefix + "PaidCoinsNumber", this.PaidCoinsNumber);
            this.SaveInt(prefix + "FreeCoinsNumber", this.FreeCoinsNumber);
            this.SaveInt(prefix + "DisplayedCoinsNumber", this.DisplayedCoinsNumber);
            this.SaveInt(prefix + "LastFreeCoinDateTime", this.LastFreeCoinDateTime);
            this.SaveInt(prefix + "LastFreeCoinIndexInList", this.LastFreeCoinIndexInList);

            this.SaveBool(prefix + "IsFamilyMode", this.IsFamilyMode);
            this.SaveBool(prefix + "IsFastAnimationMode", this.IsFastAnimationMode);

            this.SaveBool(prefix + "IsEarnedFB", this.IsEarnedFB);

            this.SaveInt(prefix + "AchivementsPlayedConsecutivelyDaysCounter", this.AchivementsPlayedConsecutivelyDaysCounter);
            this.SaveInt(prefix + "AchivementsPlayedLastYearsAndDays", this.AchivementsPlayedLastYearsAndDays);
            this.SaveInt(prefix + "AchivementsMaskForEarnedCoins", this.AchivementsMaskForEarnedCoins);

            this.SaveBool(prefix + "xCheat3aCoins", this.xCheat3aCoins);
            this.SaveBool(prefix + "xCheat3bCoins", this.xCheat3bCoins);
            this.SaveBool(prefix + "xCheat5Coins", this.xCheat5Coins);
            this.SaveBool(prefix + "xCheat7Coins", this.xCheat7Coins);
            this.SaveBool(prefix + "xCheat10Coins", this.xCheat10Coins);

            this.SaveArray<int>(prefix + "GeneralRandomState", this.GeneralRandomState);
        }

        /// <summary>
        /// Base state loads first. Missing keys keep the current value for the coin counts, the
        /// free-coin index, the earned mask and the cheat flags. They fall back to fixed values for
        /// LastFreeCoinDateTime (-1), the two modes, IsEarnedFB and the two day counters (0).
        /// </summary>
        public override void OnPrefsIsLoading(string prefix)
        {
            base.OnPrefsIsLoading(prefix);
            this.IsUnlimitedCoins = this.LoadBool(prefix + "IsUnlimitedCoins", this.IsUnlimitedCoins);
            this.PaidCoinsNumber = this.LoadInt(prefix + "PaidCoinsNumber", this.PaidCoinsNumber);
            this.FreeCoinsNumber = this.LoadInt(prefix + "FreeCoinsNumber", this.FreeCoinsNumber);
            this.DisplayedCoinsNumber = this.LoadInt(prefix + "DisplayedCoinsNumber", this.DisplayedCoinsNumber);
            this.LastFreeCoinDateTime = this.LoadInt(prefix + "LastFreeCoinDateTime", -1);
            this.LastFreeCoinIndexInList = this.LoadInt(prefix + "LastFreeCoinIndexInList", this.LastFreeCoinIndexInList);

            this.IsFamilyMode = this.LoadBool(prefix + "IsFamilyMode", false);
            this.IsFastAnimationMode = this.LoadBool(prefix + "IsFastAnimationMode", false);

            this.IsEarnedFB = this.LoadBool(prefix + "IsEarnedFB", false);

            this.AchivementsPlayedConsecutivelyDaysCounter = this.LoadInt(prefix + "AchivementsPlayedConsecutivelyDaysCounter", 0);
            this.AchivementsPlayedLastYearsAndDays = this.LoadInt(prefix + "AchivementsPlayedLastYearsAndDays", 0);
            this.AchivementsMaskForEarnedCoins = this.LoadInt(prefix + "AchivementsMaskForEarnedCoins", this.AchivementsMaskForEarnedCoins);

            this.xCheat3aCoins = this.LoadBool(prefix + "xCheat3aCoins", this.xCheat3aCoins);
            this.xCheat3bCoins = this.LoadBool(prefix + "xCheat3bCoins", this.xCheat3bCoins);
            this.xCheat5Coins = this.LoadBool(prefix + "xCheat5Coins", this.xCheat5Coins);
            this.xCheat7Coins = this.LoadBool(prefix + "xCheat7Coins", this.xCheat7Coins);
            this.xCheat10Coins = this.LoadBool(prefix + "xCheat10Coins", this.xCheat10Coins);

            // No default is passed, so whatever LoadArray returns replaces the field.
            this.GeneralRandomState = this.LoadArray<int>(prefix + "GeneralRandomState");
        }
    }

    /// <summary>
    /// Per-user, per-level progress: start and restart state, whether coins were paid, play time,
    /// scores, lives, coins earned and chapter position.
    /// </summary>
    [Serializable]
    public class TbPersistenceUserLevelPrefs : PersistenceUserLevelPrefs
    {
        public bool IsLevelStarted = false;
        public bool IsLevelRestarting = false;
        public int NumberOfLevelRestarting = 0;
        public bool IsCoinsPaidForPlayingLevel = false;
        public float PlayTime = 0.0f;
        public int Score = 0;
        public int HighestScore = 0;
        public int LifeNumber = 0;
        public int EarnedCoinsOnLevel = 0;
        public int ChapterIndex = 0;
        public float ChapterPoints = 0;

        public TbPersistenceUserLevelPrefs()
            : base()
        {
        }

        /// <summary>
        /// Uses the same key scheme as the user prefs; PlayTime and ChapterPoints go through the
        /// float methods.
        /// </summary>
        public override void OnPrefsIsSaving(string prefix)
        {
            base.OnPrefsIsSaving(prefix);
            this.SaveBool(prefix + "IsLevelStarted", this.IsLevelStarted);
            this.SaveBool(prefix + "IsLevelRestarting", this.IsLevelRestarting);
            this.SaveInt(prefix + "NumberOfLevelRestarting", this.NumberOfLevelRestarting);
            this.SaveBool(prefix + "IsCoinsPaidForPlayingLevel", this.IsCoinsPaidForPlayingLevel);
            this.SaveFloat(prefix + "PlayTime", this.PlayTime);
            this.SaveInt(prefix + "Score", this.Score);
            this.SaveInt(prefix + "HighestScore", this.HighestScore);
            this.SaveInt(prefix + "LifeNumber", this.LifeNumber);
            this.SaveInt(prefix + "EarnedCoinsOnLevel", this.EarnedCoinsOnLevel);
            this.SaveInt(prefix + "ChapterIndex", this.ChapterIndex);
            this.SaveFloat(prefix + "ChapterPoints", this.ChapterPoints);
        }

        /// <summary>
        /// Every field defaults to its current value, so a missing key leaves that field unchanged.
        /// </summary>
        public override void OnPrefsIsLoading(string prefix)
        {
            base.OnPrefsIsLoading(prefix);
            this.IsLevelStarted = this.LoadBool(prefix + "IsLevelStarted", this.IsLevelStarted);
            this.IsLevelRestarting = this.LoadBool(prefix + "IsLevelRestarting", this.IsLevelRestarting);
            this.NumberOfLevelRestarting = this.LoadInt(prefix + "NumberOfLevelRestarting", this.NumberOfLevelRestarting);
            this.IsCoinsPaidForPlayingLevel = this.LoadBool(prefix + "IsCoinsPaidForPlayingLevel", this.IsCoinsPaidForPlayingLevel);
            this.PlayTime = this.LoadFloat(prefix + "PlayTime", this.PlayTime);
            this.Score = this.LoadInt(prefix + "Score", this.Score);
            this.HighestScore = this.LoadInt(prefix + "HighestScore", this.HighestScore);
            this.LifeNumber = this.LoadInt(prefix + "LifeNumber", this.LifeNumber);
            this.EarnedCoinsOnLevel = this.LoadInt(prefix + "EarnedCoinsOnLevel", this.EarnedCoinsOnLevel);
            this.ChapterIndex = this.LoadInt(prefix + "ChapterIndex", this.ChapterIndex);
            this.ChapterPoints = this.LoadFloat(prefix + "ChapterPoints", this.ChapterPoints);
        }

        public override void OnLevelIsClearing()
        {
            base.OnLevelIsClearing();
        }
    }
}
