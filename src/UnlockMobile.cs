/*
 * Gates level access behind an attempt counter and a paywall, runs timed discount offers and
 * spaces out interstitial ads, keeping all of this in static state shared by every caller.
 * TryPlayLevel asks Check whether a level may be played; on refusal it may start the next offer
 * through CheckOfferSale and then opens the paywall. Attempts are a TimerRestoreProduct that
 * regains one use per restore period, and WriteAttempt spends one and starts its clock. Start
 * loads the state from PlayerPrefs and OnDestroy saves it, while WriteAttempt also saves
 * immediately.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/*
 * Вызов разлочки:
    UnlockMobile.TryPlayLevel(levelIndex)
 */

public class UnlockMobile : MonoBehaviour
{
    /// <summary>
    /// Offer and restore durations are in minutes; the interstitial delay is in hours, since
    /// canShowInerstitialAd passes it to AddHours.
    /// </summary>
    public const int TIME_OFFER = 1440;        //24:00
    public const int TIME_RESTORE = 120;       //2 hour
    public const int TIME_DELAY_INTERSTITIAL = 5;  //Минимальное время между видом интерститиала
    public const int LEVEL_LOCK = 15;          //Уровень блокировки 15
    public const int LEVEL_SALE1 = 20;         //Первый уровень Sale
    public const int LEVEL_SALE2 = 30;         //Второй уровень Sale
    public const int LEVEL_INERSTITIAL = 35;   //Уровень при достижении которого разрешается показ интерститиала
    public const int LEVEL_LIMIT = 50;         //Уровень при котором разлочка отключается. (сами игроки не играют дальше, а так будет дополнительное условие.)

    //Список объектов реагирующих на разлочку
    private static System.Collections.Generic.LinkedList<CheckUnlockMobile> _checklist = new System.Collections.Generic.LinkedList<CheckUnlockMobile>();

    //Неограниченная игра
    public static TimerRestoreProduct attempt = new TimerRestoreProduct(5, TIME_RESTORE);
    
    //Номер следующего слота скидки
    private static int _offerId = 0;
    //Дата начала скидки
    private static DateTime _dataStartOfferSale = DateTime.MinValue;
    //Дата последнего показа интерстициала.
    private static DateTime _dataShowedInterstitial = DateTime.MinValue;
    
    /// <summary>
    /// Registered checks are refreshed each time mobileIsFullVersion is set; the static list holds
    /// them until RemoveCheck is called.
    /// </summary>
    public static void AddCheck(CheckUnlockMobile check)
    {
        _checklist.AddLast(check);
    }
    public static void RemoveCheck(CheckUnlockMobile check)
    {
        _checklist.Remove(check);
    }

    void Awake()
    {
    }

    void Start()
    {
        Load();

        if (ADManager.inst)
            ADManager.inst.DisableADs(mobileIsFullVersion);
    }

    void OnDestroy()
    {
        Save();
    }

    public static bool mobileIsFullVersion
    {
        get
        {
            return true;
        }
        // Stores the flag as 1 or 0, passes it to the ad manager when one exists, then refreshes
        // every registered check.
        set
        {
            PlayerPrefs.SetInt("mobileIsFullVersion", value ? 1 : 0);

            if (ADManager.inst)
                ADManager.inst.DisableADs(value);

            foreach (var o in _checklist)
            {
                o.Refresh();
            }
        }
    }

    public static bool canShowInerstitialAd
    {
        get
        {
            // All three must hold: not the full version, current level at least 35, and more than
            // 5 hours since the last completed interstitial. With no recorded show the time is
            // DateTime.MinValue, so only the first two matter.
            return mobileIsFullVersion == false && GameSave.inst.currentLevel >= UnlockMobile.LEVEL_INERSTITIAL && _dataShowedInterstitial.AddHours(TIME_DELAY_INTERSTITIAL) < GameController.timeNow;
        }
    }
    public static void ShowInterstitialAd()
    {
        if (ADManager.inst && ADManager.inst.HasInterstitial())
        {
            GameAnalytics.SendInterstitialAdStart(GameSave.inst.currentLevel);
            // The show time is stamped only when this completion callback runs.
            ADManager.inst.ShowInterstitial(() =>
            {
                _dataShowedInterstitial = GameController.timeNow;
                GameAnalytics.SendInterstitialAdComplete(GameSave.inst.currentLevel);
            });
        }
    }


    /// <summary>
    /// Проверка доступа к уровню
    /// </summary>
    /// <param name="levelIndex"></param>
    /// <returns></returns>
    public static bool Check(int levelIndex)
    {
        if (mobileIsFullVersion)
            return true;

        // Without the full version, both the requested level and the player's progress must be
        // below 15; for example, replaying level 3 is refused once currentLevel reaches 15.
        return levelIndex < LEVEL_LOCK && GameSave.inst.currentLevel < LEVEL_LOCK;
    }

    /// <summary>
    /// Запуск запрета
    /// </summary>
    /// <param name="levelIndex">уровень</param>
    /// <returns></returns>
    public static bool TryPlayLevel(int levelIndex)
    {
        if (!Check(levelIndex))
        {
            CheckOfferSale(levelIndex);

            // withLevel is set before Show, and UIAttempt reads the same flag to decide whether
            // its content is visible.
            if (WndPayWALL.current)
            {
                WndPayWALL.current.withLevel = true;
                WndPayWALL.current.Show();
            }

            return false;
        }

        return true;
    }



    //Проверка активации таймера слота
    public static void CheckOfferSale(int levelIndex)
    {
        // The else-if advances at most one step per call. A first refused attempt at level 35
        // moves _offerId only from 0 to 1, and a later refusal at 30 or above moves it to 2. Each
        // step restarts the 24-hour window.
        if (levelIndex >= LEVEL_SALE1 && _offerId == 0)
        {
            _offerId++;
            _dataStartOfferSale = GameController.timeNow;
        }
        else if (levelIndex >= LEVEL_SALE2 && _offerId == 1)
        {
            _offerId++;
            _dataStartOfferSale = GameController.timeNow;
        }
    }

    public static void WriteAttempt()
    {
        // WriteProduct changes nothing when no attempts are left, but the restore clock and save
        // still run.
        attempt.WriteProduct();
        attempt.StartRestore(GameController.timeNow);
        Save();
    }

    /// <summary>
    /// Сохранение информации
    /// </summary>
    public static void Save()
    {
        PlayerPrefs.SetString("UM.attempt", attempt.ToString());

        PlayerPrefs.SetInt("UM.offerId", _offerId);
        // Dates are stored in their text form and read back with DateTime.Parse in Load.
        PlayerPrefs.SetString("UM.offerTimer", _dataStartOfferSale.ToString());
        PlayerPrefs.SetString("UM.showedInterstitial", _dataShowedInterstitial.ToString());
    }

    /// <summary>
    /// Восстановление информации
    /// </summary>
    public static void Load()
    {
        // Parse keeps the defaults for an empty string; Update then credits any attempts restored
        // while the game was closed.
        attempt.Parse(PlayerPrefs.GetString("UM.attempt"));
        attempt.Update(GameController.timeNow);

        _offerId = PlayerPrefs.GetInt("UM.offerId", 0);

        string str = PlayerPrefs.GetString("UM.offerTimer");
        if (!string.IsNullOrEmpty(str))
            _dataStartOfferSale = DateTime.Parse(str);

        str = PlayerPrefs.GetString("UM.showedInterstitial");
        if (!string.IsNullOrEmpty(str))
            _dataShowedInterstitial = DateTime.Parse(str);
    }

    //Получить текущую группу слота (0 - если скидка сейчас не идет)
    public static int GetOfferGroup()
    {
        // An expired offer clears its start date but keeps _offerId, so the next CheckOfferSale
        // step can still fire. For example, an offer begun at 10:00 returns its group until 10:00
        // the next day.
        if (_dataStartOfferSale != DateTime.MinValue)
        {
            if (GameController.timeNow >= _dataStartOfferSale.AddMinutes(TIME_OFFER))
                _dataStartOfferSale = DateTime.MinValue;
            else
                return _offerId;
        }
        return 0;
    }

    public static bool IsOffer()
    {
        return mobileIsFullVersion == false && GetOfferGroup() > 0;
    }

    //Время конца окончания слота
    public static DateTime GetOfferTimeComplete()
    {
        DateTime time = _dataStartOfferSale.AddMinutes(TIME_OFFER);
        return time;
    }

    //Кол-во времени до конца слота
    public static TimeSpan GetOfferTimeSpan()
    {
        // Like GetOfferTimeComplete, this counts from the stored start, so with no offer running
        // it measures from DateTime.MinValue.
        TimeSpan time = _dataStartOfferSale.AddMinutes(TIME_OFFER) - GameController.timeNow;
        return time;
    }

    /// <summary>
    /// Counts uses left and regains one per _timeRestore minutes, measured from _dateStartRestore,
    /// which is MinValue while the counter is full or has never been spent.
    /// </summary>
    public class TimerRestoreProduct
    {
        int _count = 5;
        int _countMax = 5;
        int _timeRestore = 120;         //two hour
        DateTime _dateStartRestore = DateTime.MinValue;

        public TimerRestoreProduct() { }
        public TimerRestoreProduct(int max, int time)
        {
            _count = _countMax = max;
            _timeRestore = time;
        }

        public int count
        {
            get { return _count; }
            // The clamp keeps count within 0 to countMax for every write, including values loaded
            // by Parse.
            private set { _count = Mathf.Clamp(value, 0, _countMax); }
        }
        public int countMax { get { return _countMax; } }
        public bool isFull { get { return count >= countMax; } }
        public bool have { get { return count > 0; } }

        public TimeSpan GetTimeSpan(DateTime now)
        {
            return _dateStartRestore.AddMinutes(_timeRestore) - now;
        }

        public System.DateTime GetTimeRestorAll()
        {
            // Each missing use adds one period to the start; for example, 2 of 5 left with 120
            // minutes gives start plus 360 minutes.
            return _dateStartRestore.AddMinutes((_countMax - count) * _timeRestore);
        }

        //Обновление времени. Определение вернулись попытки или нет
        public void Update(System.DateTime now)
        {
            if (isFull)
                return;

            // For example, with 2 of 5, start 10:00 and now 14:30, the gap is 270 minutes, so
            // addCount is 2, count becomes 4 and the new start is 14:00. The leftover 30 minutes
            // then count toward the next use. Because the comparison is strict, exactly one
            // elapsed period restores nothing yet.
            TimeSpan restoreTime = now - _dateStartRestore;
            if (restoreTime.TotalMinutes > _timeRestore)
            {
                int addCount = (int)(restoreTime.TotalMinutes / _timeRestore);
                count = Mathf.Clamp(count + addCount, 0, _countMax);

                if (isFull)
                    _dateStartRestore = DateTime.MinValue;
                else
                    _dateStartRestore = _dateStartRestore.AddMinutes(addCount * _timeRestore);
            }
        }

        //Запись попытки. false - если попыток нет
        public bool WriteProduct()
        {
            if (have)
            {
                --count;
                return true;
            }
            return false;
        }

        //запуск процесса восстановления
        public void StartRestore(System.DateTime now)
        {
            // Starts the clock only when it is idle, so spending further uses does not push back
            // the next restore.
            if (_dateStartRestore == DateTime.MinValue)
                _dateStartRestore = now;
        }

        public override string ToString()
        {
            TimerRestoreProductDef def;
            def.count = count;
            def.dateStartRestore = _dateStartRestore.ToString();
            // Saves count and the start date as text to JSON through the private struct; Parse
            // reads the same shape back.
            return JsonUtility.ToJson(def);
        }

        public void Parse(string str)
        {
            if (string.IsNullOrEmpty(str))
                return;

            TimerRestoreProductDef def = JsonUtility.FromJson<TimerRestoreProductDef>(str);
            count = def.count;
            _dateStartRestore = DateTime.Parse(def.dateStartRestore);
        }

        //Информация о ограничениях 
        private struct TimerRestoreProductDef
        {
            public int count;
            public string dateStartRestore;
        }
    }
}
