/*
 * Sets the Game component's starting values. Shared numbers and counters sit in static fields,
 * which every Game instance sees. Per-instance defaults are assigned in the constructor when Unity
 * creates the component.
 */
using UnityEngine;

public partial class Game : MonoBehaviour
{
	[System.NonSerialized]
	static public int NumberOfTypes = 150;
	
	[System.NonSerialized]
	static public float MinimumDistanceFromBarrier = 3.0f;
	
	[System.NonSerialized]
	static public int ReqXEnd = 1;
	
	[System.NonSerialized]
	static public int ReqZStart = -1;
	
	[System.NonSerialized]
	static public int ReqZEnd = 1;
	
	[System.NonSerialized]
	static public int CurrentThrowback = -99;
	
	[System.NonSerialized]
	static public int LastLevel = -1;
	
	/// <summary>
	/// Computed once at class initialisation, so callers can multiply by these instead of dividing
	/// by 3 or 6.
	/// </summary>
	[System.NonSerialized]
	public static float onethird = 1.0f / 3.0f;
	
	[System.NonSerialized]
	public static float onesixth = 1.0f / 6.0f;
	
	/// <summary>
	/// Unity constructs MonoBehaviours itself and then applies serialized data, so inspector values
	/// may replace any serialized member set here.
	/// </summary>
	public Game()
	{
		CrewMembersLimit = 20;
		CrewIconsNumber = 20;
		DarkRed = new Color32(186, 37, 37, 255);
		LightRed = new Color32(229, 89, 89, 255);
		DarkTitle = new Color32(66, 59, 48, 255);
		ResourceNameColor = new Color32(195, 179, 154, 255);
		ResourceValueColor = new Color32(255, 236, 206, 255);
		// Color32 channels run from 0 to 255, so an alpha of 226 makes this white slightly
		// transparent.
		AlmostWhite = new Color32(255, 255, 255, 226);
		RewardedVideoRaidDelay = 999;
		TradeReq = 100;
		OilReq = 1000;
		StatueReq = 5000;
		TimeSinceVideo = -1;
		SculptorCost = 1;
		BlockSize = 1.004f;
		CameraSwaySpeed = 1.0f;
		CameraLookFactor = 2.0f;
		NextBossToFight = 1;
		PreviousLevel = -1;
		StartingArtifact = string.Empty;
		PowerupAutoDelayWait = 0.06f;
		LastType = -9999;
		RaidDuration = 30;
		AllowOilPumpButtonPress = true;
		BoostResetCost = 10;
		ToolPowerSaved = -1;
		DrillDelay = 0.2f;
		TimeSinceLastResourceGet = 30;
		ResourcesToGetAtATime = 10;
		CameraTargetZoom = 60;
		FirstPass = true;
		BuildXStart = -2;
		BuildXEnd = 3;
		BuildZStart = -4;
		BuildZEnd = 4;
		CrewBonusPercentage = 1;
		CrewPietyRequirement = 50;
		CrewReq = 250;
		TimeSinceLastCrewButton = 60;
		LastCrewChatUpdate = 999;
		LastConquestBoardUpdate = 60;
		LastCareerBoardUpdate = 60;
		// Population bands ascend with no gaps, each minimum one above the previous maximum (19
		// then 20, 59 then 60), ending at 999999999.
		civSizes = new civSize[]{ new civSize(0,19,"Thorp","thorp"), new civSize(20,59,"Hamlet","hamlet"), new civSize(60,199,"Village","village"), new civSize(200,1999,"Suburb","smallTown"), new civSize(2000,4999,"Town","largeTown"), new civSize(5000,9999,"City","smallCity"), new civSize(10000,19999,"Capital","largeCity"), new civSize(20000,49999,"County","metropolis"), new civSize(50000,99999,"State","smallNation"), new civSize(100000,199999,"Nation","nation"), new civSize(200000,499999,"Realm","largeNation"), new civSize(500000,999999999,"Empire","empire")};
		FirstPop = true;
	}
}
