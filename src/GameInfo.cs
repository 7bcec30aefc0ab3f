/*
 * Holds the saved game as plain data, with one GameInfo grouping an object for each area. The
 * dictionary-based infos read through GetValueOrDefault, so a relic, commander bonus or item that
 * was never set counts as 0. BattleInfo holds no battle state manager of its own; it reaches one
 * through the GameMgr singleton on each call.
 */
using System.Collections.Generic;

public class GameInfo
{
	public StageInfo stageInfo = new StageInfo();
	public RelicInfo relicInfo = new RelicInfo();
	public CommanderInfo commanderInfo = new CommanderInfo();
	public EtcInfo etcInfo = new EtcInfo();
	public BattleInfo battleInfo = new BattleInfo();
	public InvenInfo invenInfo = new InvenInfo();
	public BattleType battleType;
	public BattleType prevBattleType;
}

public class StageData
{
	public int _transmigrationCnt;
}

public class StageInfo
{
	public StageData stageData = new StageData();
	public bool stageLoop;

	public void ResetStageLoop()
	{
		stageLoop = false;
	}

	public int GetTransmigrationGoldPercent()
	{
		// Ten percent per transmigration: two transmigrations give 20.
		return stageData._transmigrationCnt * ConstHelper.kTransmigrationGoldPercent;
	}
}

/// <summary>The accumulated relic bonus per type.</summary>
public class RelicInfo : Dictionary<RelicType, float>
{
	public float GetAccumValue(RelicType relicType) => this.GetValueOrDefault(relicType);
}

/// <summary>The commanders' gold percent per function.</summary>
public class CommanderInfo : Dictionary<CommanderFunctionType, float>
{
	public float GetGoldPercentValue(CommanderFunctionType functionType) => this.GetValueOrDefault(functionType);
}

/// <summary>How many of each item the player holds.</summary>
public class InvenInfo : Dictionary<ItemIndex, int>
{
	public int GetItemNum(ItemIndex itemIndex) => this.GetValueOrDefault(itemIndex);
}

public class EtcInfo
{
	/// <summary>Set only by the purchase of banner removal.</summary>
	public bool bannerOffBought;

	public bool BannerOff() => bannerOffBought;
}

public class BattleInfo
{
	public int accumContinueStage;

	public void ProcCommanderAttack()
	{
		// Only switches the state; it does not check whether any unit is busy.
		DontDestroySingleton<GameMgr>.Instance.battleStateMgr.SetState(BattleStateIndex.CommanderAttack);
	}
}

public class BattleStateMgr
{
	public BattleStateIndex currState;

	public void SetState(BattleStateIndex state)
	{
		currState = state;
	}
}

public class CharacterObj
{
	public UnitStateIndex currState;

	public bool IsCurrState(UnitStateIndex state) => currState == state;
}

/// <summary>Team and enemy slots; an empty slot is null.</summary>
public class CharacterMgr
{
	/// <summary>
	/// Both lists have kTeamSlotCount (5) slots from the start, so readers must skip null entries
	/// rather than rely on Length.
	/// </summary>
	public CharacterObj[] teamList = new CharacterObj[ConstHelper.kTeamSlotCount];
	public CharacterObj[] enemyList = new CharacterObj[ConstHelper.kTeamSlotCount];
}
