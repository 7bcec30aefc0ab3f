/*
 * Declares the game's enums, its fixed numbers and two small helpers. The orders of MainMenuType
 * and PopupType also serve as array indices. The scene builds tabs, panels and popups in that
 * order, and code reaches them by casting the enum to int.
 */
using System.Globalization;
using UnityEngine;

public enum LangType { En, Kr }
public enum BattleType { Normal, Dungeon }
public enum BattleStateIndex { BattleReady, Battle, CommanderAttack }
public enum UnitStateIndex { Idle, Move, Attack, AttackWait, Dead }
public enum MainMenuType { Commander, Hero, Quest, Dungeon, Relic, Shop, Explore, Emblem }
public enum PopupType { OptionPopup, DungeonBattleListPopup, StageInfoPopup, AccountInfoPopup, MsgPopup }
public enum PopupBtType { kOk, kOkCancel }
public enum BtResultType { kOk, kCancel }
public enum CommanderFunctionType { GoldBackground }
public enum ItemIndex { Gold, GoldBillion, Gem, GradeUpItem, AbilityUpItem }

public enum RelicType
{
	AllStat, HpStat, AtkStat, SpdStat, DefStat, MdefStat, EnemyKillGold, TouchGold,
	GradeUpItem, AbilityUpItem, GradeUpItemExplore, AbilityUpItemExplore,
}

public static class Res
{
	public enum LoaderType { kCostumeLoader, kItemLoader }
}

public static class ConstHelper
{
	public const int kTeamSlotCount = 5;
	/// <summary>
	/// Gold bonus percent for each transmigration, multiplied by the count kept in StageData.
	/// </summary>
	public const int kTransmigrationGoldPercent = 10;
	public const float kBattleMsgShowTime = 1.5f;
}

public static class MathFunc
{
	/// <summary>billions x 10^9 + rest, with thousands separators.</summary>
	public static string CalcNumberNew(long billions, long rest)
	{
		// The sum is built as one long before it is formatted; for example (3, 250000000) gives
		// 3,250,000,000.
		return (billions * 1000000000L + rest).ToString("#,0", CultureInfo.InvariantCulture);
	}
}

public static class CommonUtil
{
	public static void Exit()
	{
		Application.Quit();
	}
}
