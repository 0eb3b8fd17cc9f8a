// The battle map of the test1 scene as plain data: one entry per tile (its name is its identity),
// the links between tiles with their edge type, and GameMap's tile lists. The test1 scene builder
// creates a Tile for each entry (renderer overlay, BoxCollider on layer 8, a "sphere" child at the
// centre) and links them with Tile.SetNeighbour, which adds the reverse link itself: each link is
// listed once here.
namespace Start
{
	public static class BattleMap
	{
		public sealed class TileInfo
		{
			public string Name;
			public string Team;            // Team name (Allied, Axis): the tile's control at the start (day 16)
			public float X;
			public float Y;
			public string[] Properties;    // Tile.TileProperty names (Woods, Forest, Town, City): Tile._combatProperties
			public int DayVP;              // Tile._dayVP
			public int StrengthDayVP;      // Tile._strengthDayVP
		}

		public sealed class Link
		{
			public string A;
			public string B;
			public string Edge;            // EdgeType name: Normal, Path, River, Road
		}
		// Suggested tile collider edge (x and y) and Tile._unitXDisplacementFactor (the horizontal offset
		// of each side on a contested tile; the unit prefabs' colliders are 36 x 36).
		public const float TileSize = 140;
		public const int UnitXDisplacementFactor = 25;

		public static readonly TileInfo[] Tiles =
		{
			T("Supply Allied Tile", "Allied", -750, 300, 0, 0),
			T("Waremme", "Allied", -600, 300, 0, 0),
			T("Liege", "Allied", -450, 300, 3, 0, "City"),
			T("Herve", "Allied", -300, 300, 0, 0, "Town"),
			T("Verviers", "Allied", -150, 300, 1, 0, "Town"),
			T("Eupen", "Allied", 0, 300, 1, 0, "Town"),
			T("Monschau", "Allied", 150, 300, 0, 0, "Forest"),
			T("Namur Exit Tile", "Allied", -750, 150, 0, 0),
			T("Namur", "Allied", -600, 150, 2, 0, "City"),
			T("Huy", "Allied", -450, 150, 2, 0, "Town"),
			T("Ouffet", "Allied", -300, 150, 0, 0),
			T("Stoumont", "Allied", -150, 150, 0, 0, "Woods"),
			T("Spa", "Allied", 0, 150, 1, 0, "Town"),
			T("Malmedy", "Allied", 150, 150, 1, 0, "Town"),
			T("Elsenborn", "Allied", 300, 150, 0, 0, "Woods"),
			T("Losheim", "Axis", 450, 150, 0, 0, "Forest"),
			T("Stadtkyll", "Axis", 600, 150, 0, 0, "Forest"),
			T("Supply Axis Tile", "Axis", 750, 150, 0, 0),
			T("Philippeville Exit Tile", "Allied", -750, 0, 0, 0),
			T("Philippeville", "Allied", -600, 0, 0, 0),
			T("Dinant", "Allied", -450, 0, 2, 0, "Town"),
			T("Marche", "Allied", -300, 0, 1, 0, "Town"),
			T("Werbomont", "Allied", -150, 0, 1, 0, "Woods"),
			T("Trois Ponts", "Allied", 0, 0, 0, 0, "Woods"),
			T("Vielsalm", "Allied", 150, 0, 0, 0, "Woods"),
			T("St Vith", "Allied", 300, 0, 1, 0, "Town"),
			T("Prum", "Axis", 450, 0, 0, 0, "Woods"),
			T("Allied Retreat Tile", "Allied", -750, -150, 0, 0),
			T("Givet", "Allied", -450, -150, 0, 0, "Town"),
			T("Manhay", "Allied", -150, -150, 0, 0, "Woods"),
			T("Houffalize", "Allied", 0, -150, 1, 0, "Town"),
			T("Lullange", "Allied", 150, -150, 0, 0, "Woods"),
			T("Clervaux", "Allied", 300, -150, 0, 0, "Town"),
			T("Dasburg", "Axis", 450, -150, 0, 0, "Woods"),
			T("Bitburg", "Axis", 600, -150, 0, 0, "Town"),
			T("Axis Retreat Tile", "Axis", 750, -150, 0, 0),
			T("Sedan", "Allied", -600, -300, 1, 0, "Town"),
			T("Neufchateau", "Allied", -300, -300, 0, 0),
			T("Bastogne", "Allied", -150, -300, 2, 1, "Town"),
			T("Longvilly", "Allied", 0, -300, 0, 0),
			T("Wiltz", "Allied", 150, -300, 0, 0, "Woods"),
			T("Beaufort", "Allied", 450, -300, 0, 0, "Woods"),
		};

		public static readonly Link[] Links =
		{
			L("Supply Allied Tile", "Waremme", "Road"),
			L("Waremme", "Liege", "River"),
			L("Liege", "Herve", "Road"),
			L("Herve", "Verviers", "Road"),
			L("Verviers", "Eupen", "Road"),
			L("Eupen", "Monschau", "Path"),
			L("Namur Exit Tile", "Namur", "Road"),
			L("Namur", "Huy", "River"),
			L("Huy", "Ouffet", "Path"),
			L("Ouffet", "Stoumont", "Path"),
			L("Stoumont", "Spa", "Road"),
			L("Spa", "Malmedy", "Road"),
			L("Malmedy", "Elsenborn", "Path"),
			L("Elsenborn", "Losheim", "Normal"),
			L("Losheim", "Stadtkyll", "Road"),
			L("Stadtkyll", "Supply Axis Tile", "Road"),
			L("Philippeville Exit Tile", "Philippeville", "Road"),
			L("Philippeville", "Dinant", "River"),
			L("Dinant", "Marche", "Road"),
			L("Marche", "Werbomont", "Road"),
			L("Werbomont", "Trois Ponts", "Road"),
			L("Trois Ponts", "Vielsalm", "Road"),
			L("Vielsalm", "St Vith", "Road"),
			L("St Vith", "Prum", "Road"),
			L("Manhay", "Houffalize", "Road"),
			L("Houffalize", "Lullange", "Path"),
			L("Lullange", "Clervaux", "Road"),
			L("Clervaux", "Dasburg", "River"),
			L("Dasburg", "Bitburg", "Road"),
			L("Bitburg", "Axis Retreat Tile", "Road"),
			L("Sedan", "Neufchateau", "Road"),
			L("Neufchateau", "Bastogne", "Road"),
			L("Bastogne", "Longvilly", "Road"),
			L("Longvilly", "Wiltz", "Path"),
			L("Wiltz", "Beaufort", "Path"),
			L("Supply Allied Tile", "Namur", "Road"),
			L("Waremme", "Namur", "Road"),
			L("Namur", "Philippeville", "Road"),
			L("Liege", "Huy", "Road"),
			L("Liege", "Ouffet", "Path"),
			L("Verviers", "Spa", "Road"),
			L("Herve", "Stoumont", "Normal"),
			L("Eupen", "Malmedy", "Path"),
			L("Monschau", "Elsenborn", "Path"),
			L("Huy", "Dinant", "Road"),
			L("Huy", "Marche", "Path"),
			L("Ouffet", "Werbomont", "Road"),
			L("Stoumont", "Werbomont", "Road"),
			L("Stoumont", "Trois Ponts", "Path"),
			L("Spa", "Trois Ponts", "Road"),
			L("Malmedy", "Trois Ponts", "Road"),
			L("Malmedy", "St Vith", "Road"),
			L("Elsenborn", "St Vith", "Path"),
			L("Losheim", "St Vith", "Road"),
			L("Losheim", "Malmedy", "Path"),
			L("Losheim", "Prum", "Road"),
			L("Stadtkyll", "Prum", "Road"),
			L("Prum", "Supply Axis Tile", "Road"),
			L("Prum", "Dasburg", "Road"),
			L("Prum", "Bitburg", "Road"),
			L("Prum", "Axis Retreat Tile", "Road"),
			L("Bitburg", "Supply Axis Tile", "Road"),
			L("St Vith", "Clervaux", "Path"),
			L("Vielsalm", "Houffalize", "Road"),
			L("Vielsalm", "Lullange", "Path"),
			L("Trois Ponts", "Manhay", "Road"),
			L("Werbomont", "Manhay", "Road"),
			L("Marche", "Manhay", "Road"),
			L("Marche", "Givet", "Path"),
			L("Dinant", "Givet", "Road"),
			L("Philippeville", "Givet", "River"),
			L("Philippeville", "Allied Retreat Tile", "Road"),
			L("Givet", "Sedan", "Road"),
			L("Givet", "Neufchateau", "Path"),
			L("Sedan", "Allied Retreat Tile", "Road"),
			L("Manhay", "Bastogne", "Road"),
			L("Houffalize", "Bastogne", "Road"),
			L("Houffalize", "Longvilly", "Path"),
			L("Lullange", "Longvilly", "Road"),
			L("Clervaux", "Longvilly", "Road"),
			L("Lullange", "Wiltz", "Path"),
			L("Clervaux", "Wiltz", "Road"),
			L("Dasburg", "Beaufort", "River"),
			L("Bitburg", "Beaufort", "River"),
		};

		// GameMap._adjacentToMeuse (east bank), GameMap._crossMeuse (west bank) and GameMap._axisStarting.
		public static readonly string[] AdjacentToMeuse = { "Liege", "Huy", "Dinant", "Givet" };
		public static readonly string[] CrossMeuse = { "Waremme", "Namur", "Philippeville" };
		public static readonly string[] AxisStarting = { "Losheim", "Stadtkyll", "Prum", "Dasburg", "Bitburg" };

		// Tiles with an exit tile "<name> Exit Tile" next to them: each needs an inactive child "Axis Exit"
		// (a tk2dSprite with a collider on layer 12) that GameMap shows and GameManager raycasts.
		public static readonly string[] ExitSpriteTiles = { "Namur", "Philippeville" };

		static TileInfo T(string name, string team, float x, float y, int dayVP, int strengthDayVP, params string[] properties)
		{
			return new TileInfo { Name = name, Team = team, X = x, Y = y, DayVP = dayVP, StrengthDayVP = strengthDayVP, Properties = properties };
		}

		static Link L(string a, string b, string edge)
		{
			return new Link { A = a, B = b, Edge = edge };
		}
	}
}
