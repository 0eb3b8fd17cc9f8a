/// <summary>
/// Lazily builds a fixed table of six Race to the Meuse threats, each pairing an important tile
/// with two solution tiles, all looked up by name through GameMap. GetThreat builds the table on
/// its first call and returns the same array on later calls, so GameMap.Instance must be available
/// by then.
/// </summary>
public class RaceToTheMeuseThreats
{
    public class Threat
    {
        public Tile importantTile;
        public Tile[] solutions;

        public Threat(string importantTileName, string[] solutionsName) {
            importantTile = GameMap.Instance.NameToTile(importantTileName);
            solutions = new Tile[solutionsName.Length];

            // Names are resolved to tiles at once, so the Threat keeps no reference to the passed
            // name array.
            for (int i = 0; i < solutions.Length; i++) {
                solutions[i] = GameMap.Instance.NameToTile(solutionsName[i]);
            }
        }
    }

    private static RaceToTheMeuseThreats _instance = null;
    private Threat[] _threats;

    ~RaceToTheMeuseThreats()
    {
        if (_threats != null) {
            for (int i = 0; i < _threats.Length; i++) {
                _threats[i] = null;
            }
            _threats = null;
        }
        _instance = null;
    }

    private static void InitThreats() {
        _instance = new RaceToTheMeuseThreats();
        _instance._threats = new Threat[6];
        // One name array is refilled for each threat, which works because each Threat copies the
        // resolved tiles into its own array.
        string[] solutions = new string[2];
        solutions[0] = "Stoumont";     solutions[1] = "Verviers";
        _instance._threats[0] = new Threat("Spa", solutions);
        solutions[0] = "Werbomont";    solutions[1] = "Spa";
        _instance._threats[1] = new Threat("Trois Ponts", solutions);
        solutions[0] = "Verviers";     solutions[1] = "Spa";
        _instance._threats[2] = new Threat("Eupen", solutions);
        solutions[0] = "Trois Ponts";  solutions[1] = "Eupen";
        _instance._threats[3] = new Threat("Malmedy", solutions);
        solutions[0] = "Manhay";       solutions[1] = "Trois Ponts";
        _instance._threats[4] = new Threat("Houffalize", solutions);
        solutions[0] = "Malmedy";      solutions[1] = "Houffalize";
        _instance._threats[5] = new Threat("Vielsalm", solutions);
    }

    public static Threat[] GetThreat() {
        if (_instance == null)
            InitThreats();

        return _instance._threats;
    }
}
