/*
 * Enumerations shared by the GUI, event, difficulty and layout code.
 */
using System;

public enum GUIType {
	Button,
	Texture,
}

public enum EventType {
	Omloop,
	UnlockGood,
	
	Rendement,
	Fail,
	
	ExtraMoney,
	Money,
	Die,
	Bonus,
	Uitstel,
	Payoff,
}

public enum Difficulty {
	Easy,
	Normal,
	Hard
}

/// <summary>
/// Flags combine bitwise, e.g. Left | Bottom is 9; Mid, being 0, means no side set.
/// </summary>
[Flags]
public enum AnchorPointFlag {
    Mid = 0,
    Left = 1,
    Right = 2,
    Top = 4,
    Bottom = 8,
}

public enum Alignment {
	TopLeft,
	TopCentre,
	TopRight,
}

public enum ScaleMode {
	ScreenFactor,
	WidthFactor,
	HeightFactor,
}
