/// <summary>
/// storyFlag indices read by MenuWorldMap's arc checks. Each arc has three paths: a path-selected
/// flag (Player_), the flag of its first cleared stage (Clear_) and its path-complete flag.
/// </summary>
public enum FPStoryFlagList
{
	WorldStarter = 2,
	Arc1_Intro = 4,
	Player_DragonValley_1 = 5,
	Player_BrevonShame_1 = 6,
	Player_NeonJungle_1 = 7,
	Clear_DragonValley_1 = 8,
	DragonValley_1 = 9,
	Clear_BrevonShame_1 = 10,
	BrevonShame_1 = 12,
	Clear_NeonJungle_1 = 13,
	NeonJungle_1 = 17,
	Arc2_LilacIntro = 25,
	Player_RoyalColiseum_2 = 26,
	Player_RobotFactory_2 = 27,
	Player_AirCarrier_2 = 28,
	RoyalColiseum_2 = 30,
	RobotFactory_2 = 33,
	AirCarrier_2 = 36,
	CarolCutscene_RoyalColiseum_1 = 37
}
