/*
 * Declares string constants that name stored state entries, and exposes them through reflection as
 * field metadata. GetAllFields gathers every constant field of the class, so a key added here
 * shows up in its result with no other change. A caller reads each key's string with
 * GetValue(null) on the returned FieldInfo, since const fields need no instance.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Linq;

/// <summary>
/// Instances carry no state of their own; every member shown is const or static.
/// </summary>
public class SaveKeyName {
	public const string NICK = "nick";
	public const string COUNTRY_CODE = "countryCode";
	public const string COMPANY = "company";
	public const string DATE_TIME = "dateTime";

	public const string START_OR_COLLECTED_OF_DAYS_ACHIEVEMENT_DATE_TIME = "startOrCollectedOfDaysAchievementDateTime";

	public const string AUTH_TOKEN = "authToken";
	public const string SAVED_AT = "savedAt";
	public const string TIME_PLAYED = "timePlayed";
	public const string MONEY = "money";
	public const string EARNED_MONEY = "earnedMoney";
	public const string EARNED_MONEY_CURRENT_PRESTIGE = "earnedMoneyCurrentPrestige";
	public const string CRYSTALS = "crystals";
	public const string FANS = "fans";
	public const string PRESTIGE = "prestige";
	public const string PERCENT_OF_INCREASE_PRICE_OF_CARS = "percentOfIncreasePriceOfCars";
	public const string KITE_BONUS_TIME_LEFT = "kiteBonusTimeLeft";
	public const string ROE_BONUS_TIME_LEFT = "roeBonusTimeLeft";
	public const string LAST_KITE_POWERUP_ID = "lastKitePowerupId";
	public const string LAST_ROE_POWERUP_ID = "lastRoePowerupId";
	public const string BONUSES = "bonuses";
	public const string MAILBOX = "mailbox";
	public const string DAILY_LOGIN = "dailyLogin";
	public const string TASKS = "tasks";
	public const string PRODUCTION_CONTROLLER = "productionController";
	public const string STOREHOUSE = "storehouse";
	public const string ERA = "era";
	public const string HUMAN_RESOURCES = "humanResources";
	public const string PRODUCTION = "production";
	public const string PARKING = "parking";
	public const string CAR_SELLER = "carSeller";
	public const string SUBASSEMBLIES = "subassemblies";
	public const string MERCHANT = "merchant";
	public const string TUTORIAL = "tutorial";
	public const string HAS_NEGATIVE_AMOUNT_OF_MONEY = "hasNegativeAmountOfMoney";
	public const string BANKRUPTCY = "bankruptcy";
	public const string ACHIEVEMENTS = "achievements";
	public const string COMPANY_CHAT = "companyChat";
	public const string SETTINGS = "settings";
	public const string COMPANY_TASKS = "companyTasks";
	public const string LEAVE_COMPANY = "leaveCompany";
	public const string COUNTRIES_NAMES = "countriesNames";
	public const string COMPANY_MEMBERS = "companyMembers";
	public const string TAKING_OVER_COMPANY = "takingOverCompany";

	public const string DETECTION_OF_CHEATING = "detectionOfCheating";
	public const string REPORT_PROBLEM = "reportProblem";

	public static List<FieldInfo> GetAllFields() {
		// The instance only serves to call GetType.
		SaveKeyName obj = new SaveKeyName();
		// Public and Static pick out the constants; FlattenHierarchy would also pull in public
		// static fields of a base class, which the implicit base object does not have.
		var fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Static | BindingFlags.FlattenHierarchy);
		// IsLiteral keeps only const fields, so a static readonly key added later would be left
		// out; the list's order follows reflection, not necessarily declaration order.
		return fields.Where(x => x.IsLiteral && !x.IsInitOnly).ToList();
	}
}
