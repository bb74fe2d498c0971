/// <summary>
/// Nope aliases None at zero, Level1 to Level11 take one to eleven, and the remaining names run
/// from Gameplay at twelve to Energy at twenty-three.
/// </summary>
public enum IntroducingId
{
	None,
	Nope = None,
	Level1,
	Level2,
	Level3,
	Level4,
	Level5,
	Level6,
	Level7,
	Level8,
	Level9,
	Level10,
	Level11,
	Gameplay,
	Keys,
	MovingStones,
	Stones,
	Borders,
	DoubleStones,
	Trap,
	Phantom,
	ImpudentStone,
	LizardStone,
	Portal,
	Energy
}
