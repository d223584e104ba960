/*
 * Static helpers: comma-list parsing, random picks built on UnityEngine.Random, money rounding,
 * and text building. The money methods all take their rounding step from levelForMoney, and
 * BlurStringFromInt uses MoneyFloor and MoneyCeil to show an approximate range instead of an exact
 * sum. StringWithVars fills "@name" placeholders from the VarsDict dictionaries, merged with the
 * current player's values. ToString dumps an object by reflection and keeps each type's member
 * list in a static cache.
 */
using System.Collections.Generic;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;
using System;

public class Helpers
{ 
    /// <summary>
    /// Splits on commas only, with no quoting; " a, ,b," gives ["a","b"], and a null argument
    /// throws on Split.
    /// </summary>
    public static List<string> SeparateString(string list)
    {
        string[] stringArray = list.Split(','); // Split values by comma.
        var nonEmpty = stringArray
            .Select(x => x.Trim()) // Trim white spaces among the values.
            .Where(x => !string.IsNullOrEmpty(x)) // Remove null or whitespace values.
            .ToList();
        return nonEmpty;
    }

    /// <summary>
    /// Works on a copy, so the caller's list is left unchanged.
    /// </summary>
    public static List<int> InvertedIntList(List<int> originalList)
    {
        List<int> retList = new List<int>(originalList);

        for (int i = 0; i < retList.Count; i++)
        {
            retList[i] = -retList[i];
        }

        return retList;
    }

    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so each entry of GetValues has the
    /// same chance; T must be an enum or GetValues throws.
    /// </summary>
    public static T GetRandomEnum<T>()
    {
        System.Array values = System.Enum.GetValues(typeof(T));
        return (T)values.GetValue(UnityEngine.Random.Range(0, values.Length));
    }

    /// <summary>
    /// Turns an exact amount into a rounded range that contains it. Both offsets are ceil(value ×
    /// blurOffsetMinMax); for value 50, randomize false, offsetFactor 0 and a setting of 0.1, the
    /// offsets are 5, the step is 1 below 100, and the text is "45-55".
    /// </summary>
    public static string BlurStringFromInt(int value, bool randomize = true, float offsetFactor = 0f)
    {
        string result = string.Empty;

        int offsetValue = Mathf.CeilToInt(value * offsetFactor);
        int lowerOffset = Mathf.CeilToInt(value * SettingsManager.blurOffsetMinMax);
        int upperOffset = Mathf.CeilToInt(value * SettingsManager.blurOffsetMinMax);

        int lvalue = value - lowerOffset;
        int hvalue = value + upperOffset;

        if (randomize)
        {
            // Int Random.Range excludes its upper bound, so the low end falls in [value -
            // lowerOffset, value - 1] and the high end in [value, value + upperOffset - 1]; a zero
            // offset gives value itself.
            lvalue = UnityEngine.Random.Range(value - lowerOffset, value);
            hvalue = UnityEngine.Random.Range(value, value + upperOffset);
        }

        if (offsetValue > 0)
        {
            hvalue += offsetValue;
        }
        else
        {
            lvalue += offsetValue;
        }
        
        // From 100 up, the ends snap to multiples of levelForMoney scaled by loanRoundFactor; for
        // positive amounts the low end is floored and the high end ceiled.
        lvalue = MoneyFloor(lvalue, value >= 100 ? SettingsManager.loanRoundFactor : 1f);
        if (lvalue < 0) lvalue = 0;

        hvalue = MoneyCeil(hvalue, value >= 100 ? SettingsManager.loanRoundFactor : 1f);
        if (hvalue < 0 || hvalue < lvalue) hvalue = lvalue;

        // Whatever randomizing, offsetting and rounding did, these clamps keep value between the
        // two ends.
        if (lvalue > value) lvalue = value;
        if (hvalue < value) hvalue = value;

        // {0:n0} uses the current culture's group separators and no decimals.
        if (lvalue == hvalue)
        {
            result = string.Format("{0:n0}", lvalue);
        }
        else
        {
            result = string.Format("{0:n0}", lvalue) + "-" + string.Format("{0:n0}", hvalue);
        }

        return result;
    }

    public static string RandomString(int size = 8)
    {
        var result = string.Empty;
        var chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789".ToCharArray();

        while (result.Length < size)
        {
            result += chars[UnityEngine.Random.Range(0, chars.Count())];
        }

        return result;
    }

    public static string[] months = new string[] { "январь", "февраль", "март", "апрель", "май", "июнь", "июль", "август", "сентябрь", "октябрь", "ноябрь", "декабрь" };

    /// <summary>
    /// Rounding step for an amount: factor below 100, then ×10 at 100, 10 000, 100 000 and 1 000
    /// 000, so factor 1 yields 1, 10, 100, 1000 or 10000. The sign is ignored.
    /// </summary>
    private static float levelForMoney(float money, float factor = 1f)
    {
        float level = factor;
        money = Mathf.Abs(money);

        if (money >= 100f) level *= 10f;
        if (money >= 10000f) level *= 10f;
        if (money >= 100000f) level *= 10f;
        if (money >= 1000000f) level *= 10f;

        return level;
    }

    public static int MoneyRound(int money, float factor = 1f)
    {
        return MoneyRound((float)money, factor);
    }

    /// <summary>
    /// Rounds the magnitude and restores the sign, so with step 10, 1234 gives 1230 and -1234 gives
    /// -1230.
    /// </summary>
    public static int MoneyRound(float money, float factor = 1f)
    {
        bool moneyWasNegative = money < 0f;
        float level = levelForMoney(money, factor);

        // Rouding with factor
        int result = (int)(Mathf.Round(Mathf.Abs(money) / level) * level);

        if (moneyWasNegative) return -result;
        else return result;
    }

    public static int MoneyFloor(int money, float factor = 1f)
    {
        return MoneyFloor((float)money, factor);
    }

    /// <summary>
    /// Floors the magnitude, so negatives move toward zero: -1234 gives -1230.
    /// </summary>
    public static int MoneyFloor(float money, float factor = 1f)
    {
        bool moneyWasNegative = money < 0f;
        float level = levelForMoney(money, factor);

        // Rouding with factor
        int result = (int)(Mathf.Floor(Mathf.Abs(money) / level) * level);

        if (moneyWasNegative) return -result;
        else return result;
    }

    public static int MoneyCeil(int money, float factor = 1f)
    {
        return MoneyCeil((float)money, factor);
    }

    /// <summary>
    /// Ceils the magnitude, so negatives move away from zero: -1234 gives -1240.
    /// </summary>
    public static int MoneyCeil(float money, float factor = 1f)
    {
        bool moneyWasNegative = money < 0f;
        float level = levelForMoney(money, factor);

        // Rouding with factor
        int result = (int)(Mathf.Ceil(Mathf.Abs(money) / level) * level);

        if (moneyWasNegative) return -result;
        else return result;
    }

    /// <summary>
    /// Lists amounts from ceil(min) to ceil(max), stepping by the level of the current value, so
    /// spacing widens past each threshold. Min 90, max 120, factor 1 gives 90, 91 … 99, 100, 110,
    /// 120. If ceil(min) exceeds ceil(max) the list is empty.
    /// </summary>
    public static List<int> MoneySteps(int min, int max, float factor = 1f)
    {
        List<int> results = new List<int>();

        int minCeil = MoneyCeil(min, factor);
        int maxCeil = MoneyCeil(max, factor);

        int value = minCeil;
        if (min > max) max = min;

        while (value <= maxCeil)
        {
            results.Add(value);
            float currentLevel = levelForMoney(value, factor);
            value += (int)currentLevel;
        }
        
        return results;
    }

    /// <summary>
    /// Random.value lies in [0, 1], so likelihood 0 never gives true and anything above 1 always
    /// does.
    /// </summary>
    public static bool RandomBool(float likelihood = 0.5f)
    {
        return UnityEngine.Random.value < likelihood;
    }

    public static string StringFromResolution(Resolution resolution)
    {
        return resolution.width + " x " + resolution.height;
    }

    /// <summary>
    /// Drops lines whose trimmed text starts with "//" and joins the rest with no separator; a "//"
    /// after other text on a line is kept, and trimming also strips a trailing \r.
    /// </summary>
    public static string RemoveComments(string json)
    {
        StringBuilder sb = new StringBuilder();
        string[] lines = json.Split('\n');
        foreach (var _line in lines)
        {
            string line = _line.Trim();
            if (line.Length >= 2 && line.Substring(0, 2) == "//") continue;
            sb.Append(line);
        }

        return sb.ToString();
    }

    /// <summary>
    /// Returns the text before the first "#": "card12#Xy3" gives "card12". A leading "#" logs and
    /// gives null; text without "#" comes back unchanged.
    /// </summary>
    public static string idFromRandomString(string idWithRandomString)
    {
        int deviderIndex = idWithRandomString.IndexOf("#");

        if (deviderIndex == 0)
        {
            Debug.Log("CardIdFromRandomString: deviderIndex = 0, return null");
            return null;
        }

        // if no devider in string, return string;
        if (deviderIndex < 0) return idWithRandomString;

        return idWithRandomString.Substring(0, deviderIndex);
    }

    public static string StringWithVars(string original, Dictionary<string, string> vars = null)
    {
        StringBuilder stringBuilder = new StringBuilder(original);
        if (vars == null) vars = new Dictionary<string, string>();

        if (Player.currentPlayer != null)
        {
            vars = VarsDictWithPlayer(Player.currentPlayer).MergeLeft(vars);
        }

        foreach (var key in vars.Keys)
        {
            string value = vars[key];
            stringBuilder.Replace("@" + key, value);
        }

        return stringBuilder.ToString();
    }

    /// <summary>
    /// A non-breaking space joins each amount to its unit so they stay on one line.
    /// </summary>
    public static Dictionary<string, string> VarsDictWithPlayer(Player player)
    {
        Dictionary<string, string> vars = new Dictionary<string, string> {
            { "player", player.title },
            { "cashflow",  string.Format("{0:n0}", player.cashflow) + "\u00A0" + Localization.units.currency },
            { "balanceIncome",  string.Format("{0:n0}", player.income) + "\u00A0" + Localization.units.currency },
            { "balanceExpense",  string.Format("{0:n0}", player.expense) + "\u00A0" + Localization.units.currency },
            { "balanceActive",  string.Format("{0:n0}", player.active) + "\u00A0" + Localization.units.currency },
            { "balancePassive",  string.Format("{0:n0}", player.passive) + "\u00A0" + Localization.units.currency },
            { "balanceTime",  player.time.ToString() + "\u00A0" + Localization.units.time },
            { "year", player.yearsPassed.ToString() + "\u00A0" + Localization.units.yearForValue(player.yearsPassed) },
            { "hourPrice",  string.Format("{0:n0}", player.hourPrice) + "\u00A0" + Localization.units.hourPrice }
        };

        return vars;
    }

    /// <summary>
    /// Keys with a leading underscore keep the amount's sign; the same key without it shows the
    /// absolute value, so an income of -500 gives "_income" -500 and "income" 500.
    /// </summary>
    public static Dictionary<string, string> VarsDictWithCard(Card card)
    {
        // For a time-management card with a positive delay, "time" and "_time" come from the first
        // delayed entry. "profit" is -price × loanPercent truncated for a deposit, count × (price
        // - priceOriginal) for a short stock position, else 0. {0:p0} multiplies by 100, so 0.15
        // shows as 15 %.
        Dictionary<string, string> vars = new Dictionary<string, string> {
            { "card", card.title },
            { "work", card.title },
            { "title", card.title },
            { "target", card.targets },
            { "trendOffset", card.targets },
            { "subcategory", card.subcategory },
            { "subtitle", card.subtitle },
            { "_incomeWithBonus",  string.Format("{0:n0}", card.incomeWithBonus) + "\u00A0" + Localization.units.currency },
            { "incomeWithBonus",  string.Format("{0:n0}", Math.Abs(card.incomeWithBonus)) + "\u00A0" + Localization.units.currency },
            { "_income",  string.Format("{0:n0}", card.income) + "\u00A0" + Localization.units.currency },
            { "income",  string.Format("{0:n0}", Math.Abs(card.income)) + "\u00A0" + Localization.units.currency },
            { "_priceOriginal",  string.Format("{0:n0}", card.priceOriginal) + "\u00A0" + Localization.units.currency },
            { "priceOriginal",  string.Format("{0:n0}", Math.Abs(card.priceOriginal)) + "\u00A0" + Localization.units.currency },
            { "_price",  string.Format("{0:n0}", card.price) + "\u00A0" + Localization.units.currency },
            { "price",  string.Format("{0:n0}", Math.Abs(card.price)) + "\u00A0" + Localization.units.currency },
            { "sum",  string.Format("{0:n0}", card.isStock ? Math.Abs(card.stockSum) : Math.Abs(card.price)) + "\u00A0" + Localization.units.currency },
            { "_time", (card.isTimeManagement && card.delay > 0 ? card.delayed[0].time : card.time).ToString() + "\u00A0" + Localization.units.time},
            { "time",  Math.Abs(card.isTimeManagement && card.delay > 0 ? card.delayed[0].time : card.time).ToString() + "\u00A0" + Localization.units.time},
            { "duration", card.duration.ToString() + "\u00A0" + Localization.units.month },
            { "delay", card.delay.ToString() + "\u00A0" + Localization.units.month },
            { "count",  card.stockCount.ToString() + "\u00A0" + Localization.units.item },
            { "percent",  string.Format("{0:p0}", card.loanPercent) },
            { "bonusBasket", string.Format("{0:p0}", card.bonusBasket) },
            { "bonusBusiness", string.Format("{0:p0}", card.bonusBusiness) },
            { "bonusRealty", string.Format("{0:p0}", card.bonusRealty) },
            { "bonusSalary", string.Format("{0:p0}", card.bonusSalary) },
            { "hourPrice",  string.Format("{0:n0}", card.hourPrice) + "\u00A0" + Localization.units.hourPrice },
            { "koi", string.Format("{0:p0}", card.koi) },
            { "quitWork", string.Format("{0:n0}", Math.Abs(card.priceQuitWork)) + " " + Localization.units.currency },
            { "fireWork", string.Format("{0:n0}", Math.Abs(card.priceFiredWork)) + " " + Localization.units.currency },
            { "profit",  string.Format("{0:n0}", card.isDeposit ? (int)(-(float)card.price * card.loanPercent) : card.isStock && card.shortPosition ? card.stockCount * -(card.priceOriginal - card.price) : 0)  + "\u00A0" + Localization.units.currency}
        };

        return vars;
    }

    /// <summary>
    /// "price" is in both dictionaries; MergeLeft decides which one is kept.
    /// </summary>
    public static Dictionary<string, string> VarsDictWithLot(MarketLot lot)
    {
        Dictionary<string, string> cardVars = VarsDictWithCard(lot.card);
        Dictionary<string, string> selfVars = new Dictionary<string, string> {
            { "lotType", lot.TypeToString() },
            { "lot", lot.card.title },
            { "seller", lot.seller.title.ToString() },
            { "price", string.Format("{0:n0}", Math.Abs(lot.price)) + "\u00A0" + Localization.units.currency }
        };

        var vars = cardVars.MergeLeft(selfVars);

        return vars;
    }

    /// <summary>
    /// Adds in 64 bits and clamps to ±int.MaxValue, so int.MinValue is never returned: int.MaxValue
    /// + 1 gives int.MaxValue, int.MinValue + 0 gives -int.MaxValue.
    /// </summary>
    public static int SafeIntAddition(long original, long op){
        long result = original + op;
        if (result > int.MaxValue)
        {
            result = int.MaxValue;
        }
        else if (result < -int.MaxValue)
        {
            result = -int.MaxValue;
        }
        return (int)result;
    }

    public static long SafeLongAddition(long original, long op){
        return original + op;
    }

    /// <summary>
    /// Any product of two ints fits in a long, so clamping afterwards is exact: 100000 × 100000
    /// gives int.MaxValue.
    /// </summary>
    public static int SafeIntMultiply(int original, int op)
    {
        long result = (long)original * op;
        if (result > int.MaxValue)
        {
            result = int.MaxValue;
        }
        else if (result < int.MinValue)
        {
            result = int.MinValue;
        }
        return (int)result;
    }

    private static Dictionary<Type, List<MemberInfo>> __MemberInfos = new Dictionary<Type, List<MemberInfo>>();
    /// <summary>
    /// DeclaredOnly leaves out inherited members.
    /// </summary>
    private static BindingFlags __BindingFlags = BindingFlags.Public | BindingFlags.DeclaredOnly | BindingFlags.FlattenHierarchy | BindingFlags.Instance;

    /// <summary>
    /// Writes "TypeName {", one tab-indented "key: value" line per member, then "}". Strings are
    /// quoted with whitespace runs collapsed to one space, bools print lowercase, nulls as null,
    /// primitives and decimal via ToString; any other value, such as an enum or object, gets no
    /// line.
    /// </summary>
    public static string ToString<T>(T thing)
    {
        // Null Check
        if (thing == null) {
            return "null";
        }

        // Get Members
        Type type = thing.GetType();

        // Members are cached per runtime type, so reflection runs once per type. Indexers and
        // properties without a getter can't be read without arguments, so they are left out.
        if (!__MemberInfos.ContainsKey(type)) {
            __MemberInfos[type] = new List<MemberInfo>();
            __MemberInfos[type].AddRange(type.GetProperties(__BindingFlags).Where(p => p.CanRead && p.GetIndexParameters().Length == 0));
            __MemberInfos[type].AddRange(type.GetFields(__BindingFlags));
        }

        // Append To StringBuidler
        var builder = new StringBuilder();

        builder.AppendLine($"{type.Name} {{");

        foreach (MemberInfo info in __MemberInfos[type]) {
            string key = info.Name;
            object value = info.MemberType == MemberTypes.Field ?
            ((FieldInfo)info).GetValue(thing) : ((PropertyInfo)info).GetValue(thing);

            Type valueType = value != null ? value.GetType() : null;

            // The null branch must precede the primitive check, which reads valueType and would
            // throw on null.
            if (value is string)
            {
                builder.AppendLine($"\t{key}: \"{Regex.Replace((string)value, @"\s+", " ")}\"");
            }
            else if (value is bool)
            {
                builder.AppendLine($"\t{key}: {((bool)value == false ? "false" : "true")}");
            }
            else if (value == null)
            {
                builder.AppendLine($"\t{key}: null");
            }
            else if (valueType.IsPrimitive || valueType == typeof(decimal))
            {
                builder.AppendLine($"\t{key}: {value}");
            }
        }

        builder.AppendLine("}");

        return builder.ToString();
    }

    public static string ToJSON<T>(T thing)
    {
        return JsonUtility.ToJson(thing, true);
    }

    /// <summary>
    /// Gives "a=1;b=2" in enumeration order, without escaping "=" or ";" in keys or values.
    /// </summary>
    public static string DictToString(Dictionary<string, string> dict)
    {
        string joiner = ";";

        return string.Join(joiner, dict.Select(x => x.Key + "=" + x.Value).ToArray());
    }

    /// <summary>
    /// Returns 0 to 99, larger numbers more likely. The first loop sums 0…99 to 4950; randomSum is
    /// drawn from 0 to 4949 and the walk returns the first value whose running total reaches it.
    /// For randomSum 4900, the total is 4851 at 98 and 4950 at 99, so 99 is returned.
    /// </summary>
    public static int GetRandomNumber()
    {
        int sum = 0;
        for (int value = 0; value < 100; value++)
        {
            sum += value;
        }

        int randomSum = UnityEngine.Random.Range(0, sum);

        int currentSum = 0;

        for (int value = 0; value < 100; value++)
        {
            currentSum += value;

            if (currentSum >= randomSum)
            {
                return value;
            }
        }

        return 0;
    }
}
