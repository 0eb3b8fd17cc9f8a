/// <summary>
/// Unidades.
/// </summary>
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using AdvancedInspector;


[AdvancedInspector.AdvancedInspector]
public class Unit : StateMachineBase
{

    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _strengthSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _baseStrengthSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _moveImpairedSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _selectedIconSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _selectedTabSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _outOfSupplySprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _isolatedSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _finishedActivationSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _cantMoveSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _commandoSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _replacementSprite;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _bevelIcon;
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    tk2dSprite _bevelTab;

    [SerializeField][Inspect(-10)]
    private float _rangeBase;
    private float _range;
    public float RangeBase {
        get { return _rangeBase; }
    }
    /// <summary>
    /// Effective range used for movement: the remaining _range is passed first through every unit
    /// modifier and then through every zone modifier, each keyed by "range". For example, with 5
    /// left and no modifiers, the result is 5.
    /// </summary>
    [SerializeField]
    [Inspect(-9)]
    public float Range { 
        get {
            var range = _range;

            range = _modifiersUnit.Aggregate(range, (float current, Modifier<Unit> modifier) => modifier.ApplyEffect(current, "range")); 
            range = _modifiersZone.Aggregate(range, (float current, Modifier<Unit> modifier) => modifier.ApplyEffect(current, "range")); 

            return range;
        }
    }
    public bool reachedMeuse = false;
    private bool _isElite;
    /// <summary>
    /// True when the object's name contains "(Br)".
    /// </summary>
    private bool BritishUnit { get { return name.Contains("(Br)"); } }

    /// <summary>
    /// Only units flagged by BritishUnit can be restricted, and never in tutorial mode. Otherwise
    /// the restriction holds while the game manager has not released them, and again from day 26
    /// onward.
    /// </summary>
    public bool HasBritishRestriction
    {
        get
        {
            if(!BritishUnit)
                return false;

            if(PlayerPrefs.GetString("GameMode") == "Tutorial")
                return false;

            return !GameManager.Instance.britishReleased || Timeline.Instance.CurrentDay >= 26;
        }
    }
    /// <summary>
    /// Allied units always qualify and Axis infantry never does. Other Axis units always qualify in
    /// tutorial mode and otherwise follow the timeline's current setting.
    /// </summary>
    public bool HasStrategicMovement
    {
        get
        {
            if(Team == Team.Allied)
                return true;
            if(unitType == UnitType.Inf)
                return false;
            if(PlayerPrefs.GetString ("GameMode") == "Tutorial") {
                return true;
            }
            return Timeline.Instance.AxisHasStrategicMovement;
        }
    }

    /// <summary>
    /// Only armour belonging to the team of the current player qualifies, and never on day 16.
    /// </summary>
    public bool CanBreakthrough {
        get
        {
            if(unitType != UnitType.Armour || this.Team != Players.Instance.CurrentPlayer.Team)
                return false;

            return Timeline.Instance.CurrentDay != 16;
        }
    }

    /// <summary>
    /// An attacking-team unit that has already finished its activation is barred. Units of the
    /// other team are never barred here.
    /// </summary>
    public bool CanCombat { 
        get { 
            if (Team == Players.Instance.Attacker && HasFinishedActivation) {
                return false;
            }
            return true;
        } 
    }
    /// <summary>
    /// Isolation (two or more days without supply) also blocks shooting.
    /// </summary>
    public bool CanShoot { 
        get { 
            return CanCombat && !IsIsolated(); 
        }
    }

    #region Properties
    public bool IsElite { get { return _isElite; } }


    /// <summary>
    /// Values at or below 0 or above 7 become 7, so 0 and 9 both give 7. Setting a base also
    /// refills Strength to that base and refreshes the empty-pip sprite.
    /// </summary>
    [SerializeField]
    [Inspect(-8)]
    int BaseStrength { 
        get {
            return _baseStrength;
        } 
        set {
            _baseStrength = value;
            if (_baseStrength <= 0 || _baseStrength > 7) {
                _baseStrength = 7;
            }
            _baseStrengthSprite.spriteId = _baseStrengthSprite.GetSpriteIdByName(Team + "_Pip_empty_" + _baseStrength);

            Strength = _baseStrength;
        }
    }
    [SerializeField]
    private int _baseStrength;

    /// <summary>
    /// Clamped into 0..BaseStrength; with base 5, setting 8 gives 5 and setting -2 gives 0. At 0
    /// the empty-pip sprite is shown, and if the unit sits on a tile the destroyed event fires and
    /// the object is deactivated. Otherwise the full-pip sprite for the new value is shown.
    /// </summary>
    [SerializeField]
    [Inspect(-7)]
    int Strength { 
        get {
            return _strength;
        } 
        set {
            _strength = value;
            if (_strength > 7 || _strength > BaseStrength) {
                _strength = BaseStrength;
            }
            if (_strength < 0) {
                _strength = 0;
            }
            if (_strength == 0) {
                _strengthSprite.spriteId = _strengthSprite.GetSpriteIdByName(Team + "_Pip_empty_" + BaseStrength);

                if (Tile != null) {
                    EventManager.UnitDestroyed(this);
                    gameObject.SetActive (false);
                }
            } else {
                _strengthSprite.spriteId = _strengthSprite.GetSpriteIdByName(Team + "_Pip_full_" + _strength);
            }
        }
    } 
    [SerializeField]
    private int _strength;

    /// <summary>
    /// Public wrapper around the private Strength property, so writes go through the same clamping
    /// and destruction logic.
    /// </summary>
    public int TotalStrength { 
        get {
            return Strength;
        }
        set { 
            Strength = value;
        }
    }

    public int OriginalStrength {
        get { return _baseStrength; }
    }

    /// <summary>
    /// The sprites are toggled only when the value really changes, which keeps them in step with
    /// the flag.
    /// </summary>
    public bool IsSelected { 
        get {
            return _isSelected;
        } 
        set {
            if (_isSelected != value) {
                _selectedIconSprite.gameObject.SetActive (value);
                _selectedTabSprite.gameObject.SetActive (value);
            }
            _isSelected = value;
        }
    }
    /// <summary>
    /// Shares _isSelected with IsSelected. On a change, MakeBreakthroughSelected toggles the
    /// selection sprites and sets the exploit-selected icons.
    /// </summary>
    public bool IsBreakthroughSelected { 
        get {
            return _isSelected;
        } 
        set {
            if (_isSelected != value) {
                MakeBreakthroughSelected();
                _isSelected = value;
            }
        }
    }

    
    /// <summary>
    /// On a real change, the finished sprite and the bevel sprites swap visibility. Becoming
    /// finished zeroes _range, and becoming unfinished restores it to _rangeBase. The
    /// contested-tile and Meuse flags are cleared on every write, changed or not.
    /// </summary>
    [SerializeField]
    [Inspect, Tab(GeneralTabs.Administration)]
    public bool HasFinishedActivation { 
        get {
            return _hasFinishedActivation;
        } 
        set {
            if (_hasFinishedActivation != value) {
                _finishedActivationSprite.gameObject.SetActive (value);
                _bevelIcon.gameObject.SetActive (!value);
                _bevelTab.gameObject.SetActive (!value);
                if (_hasFinishedActivation) {
                    _range = _rangeBase;
                } else {
                    _range = 0;
                }
            }
            ReachedContestedTile = false;
            reachedMeuse = false;
            _hasFinishedActivation = value;
        }
    }

    [SerializeField]
    [Inspect]
    public Team Team;
    [SerializeField]
    [Inspect]
    private UnitType unitType;
    [SerializeField]
    [Inspect]
    public Tile Tile;

    private bool _reachedContestedTile;

    public bool ReachedContestedTile {
        get { return _reachedContestedTile; }
        set { _reachedContestedTile = value; }
    }

    /// <summary>
    /// Recorded by Activate, so it holds the tile the unit stood on when its current activation
    /// began.
    /// </summary>
    private Tile _turnInitialTile;

    public Tile TurnInitialTile {
        get { return _turnInitialTile; }
    }

    #endregion

    #region MonoBehaviours

    /// <summary>
    /// The bevel sprites are looked up by child path, so those children must exist under
    /// UnitSprite.
    /// </summary>
    void Awake() {
        _bevelIcon = transform.FindChild("UnitSprite/Bevel_icon").GetComponent<tk2dSprite>();
        _bevelTab = transform.FindChild("UnitSprite/Bevel_tab").GetComponent<tk2dSprite>();

        // Reassigning runs the setter, which clamps the serialized base, draws the pips and sets
        // the unit to full strength.
        BaseStrength = BaseStrength;
        // _isSelected and _hasFinishedActivation start as true, so these assignments count as
        // changes. The setters therefore hide the selection and finished sprites, show the bevels
        // and load the base range.
        IsSelected = false;
        HasFinishedActivation = false ; 
        _commandoSprite.transform.FindChild("CommandoSelected_tab").localPosition = new Vector3(0f,0f,-.5f);

        // Elite status is read once from whether the badge child is active at startup.
        _isElite = transform.FindChild("UnitSprite/Elite_badge").gameObject.activeSelf;
    }

    /// <summary>
    /// While the isolated marker is shown, it pulses between scales 1 and 1.3. It grows by 0.0125
    /// per step, which takes 24 steps, and shrinks by 0.025, which takes 12 steps. The field add
    /// keeps the current direction between calls.
    /// </summary>
    void FixedUpdate()
    {
        if (_isolatedSprite.gameObject.activeSelf)
        {
            var scale = _isolatedSprite.scale.x;
            if(scale >= 1.3f)
                add = -.025f;
            else if(scale <= 1f)
                add = .0125f;
            scale += add;
            _isolatedSprite.scale = new Vector3(scale,scale,1);
        }
    }

    #endregion

    #region States

    /// <summary>
    /// Each Make method toggles its sprite rather than setting it, so calling one twice restores
    /// the original state.
    /// </summary>
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeOutOfSupply ()
    {
        _outOfSupplySprite.gameObject.SetActive (!_outOfSupplySprite.gameObject.activeSelf);
    }
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeIsolated ()
    {
        _isolatedSprite.gameObject.SetActive (!_isolatedSprite.gameObject.activeSelf);
    }
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeCantMove ()
    {
        _cantMoveSprite.gameObject.SetActive (!_cantMoveSprite.gameObject.activeSelf);
    }
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeSelected ()
    {
        _selectedIconSprite.gameObject.SetActive (!_selectedIconSprite.gameObject.activeSelf);
        _selectedTabSprite.gameObject.SetActive (!_selectedTabSprite.gameObject.activeSelf);
    }
    /// <summary>
    /// Loads the team's exploit icon and tab sprites, then toggles the commando sprite.
    /// </summary>
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeBreakthrough ()
    {
        _commandoSprite.SetSprite(Team + "_Armour_exploit_Icon");
        _commandoSprite.transform.FindChild("CommandoSelected_tab").GetComponent<tk2dSprite>().SetSprite(Team + "_Armour_exploit_Tab");
        _commandoSprite.gameObject.SetActive(!_commandoSprite.gameObject.activeSelf);
    }
    /// <summary>
    /// Toggles selection first, then shows the exploit-selected sprites if selection ended up on,
    /// or hides the commando sprite if it ended up off.
    /// </summary>
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeBreakthroughSelected ()
    {
        MakeSelected();
        if(_selectedIconSprite.gameObject.activeSelf)
        {
            _commandoSprite.SetSprite(Team + "_Armour_exploitSelected_Icon");
            _commandoSprite.transform.FindChild("CommandoSelected_tab").GetComponent<tk2dSprite>().SetSprite(Team + "_Armour_exploitSelected_Tab");
            _commandoSprite.gameObject.SetActive(true);
        }
        else
        {
            _commandoSprite.gameObject.SetActive(false);
        }
    }
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeCommando ()
    {
        _commandoSprite.SetSprite("Armour_commando_Icon");
        _commandoSprite.transform.FindChild("CommandoSelected_tab").GetComponent<tk2dSprite>().SetSprite("Armour_commando_Tab");
        _commandoSprite.gameObject.SetActive(!_commandoSprite.gameObject.activeSelf);
    }
    [Inspect, Tab(GeneralTabs.Administration)]
    void MakeReplacement()
    {
        _replacementSprite.gameObject.SetActive(!_replacementSprite.gameObject.activeSelf);
    }
    #endregion
    #region Functions

    private bool _isSelected = true;
    private bool _hasFinishedActivation = true;
    /// <summary>
    /// Step added to the isolated marker's scale each FixedUpdate; its sign flips at the pulse
    /// limits.
    /// </summary>
    private float add = 0.0125f;

    public void DoBreakthrough()
    {
        MakeBreakthrough();
    }
    /// <summary>
    /// Because MakeBreakthrough toggles, calling it only while the sprite is shown turns it off.
    /// </summary>
    public void RemoveBreakthrough()
    {
        if(_commandoSprite.gameObject.activeSelf)
        {
            DoBreakthrough();
        }
    }
    public void DoReplacement()
    {
        MakeReplacement();
    }
    /// <summary>
    /// Adds one step, capped at BaseStrength: 4 of 5 becomes 5, and 5 of 5 stays 5.
    /// </summary>
    public void AddReplacement() {
        Strength = Mathf.Min(Strength + 1, BaseStrength);
    }

    /// <summary>
    /// _isActivated
    /// -1 = nothing happening.
    ///  0 = moving around.
    ///  1 = attacks running out.
    /// </summary>
    private int _isActivated = -1;

    /// <summary>
    /// Subtracts the distance moved from the remaining range with no lower bound.
    /// </summary>
    public void Moved(float moved)
    {
        _range -= moved;
    }


    #region Supply

    private int _outOfSupplyDays = 0;

    /// <summary>
    /// Because the Make methods toggle, the marker for the old value is toggled off first and the
    /// marker for the new value is toggled on afterwards. For example, going from 1 to 2 hides
    /// out-of-supply and shows isolated, while going from 2 to 3 toggles isolated off and back on.
    /// Activation is reset before the new value is applied.
    /// </summary>
    public int OutOfSupplyDays {
        get { return _outOfSupplyDays; }
        set { 
            if (_outOfSupplyDays == 1) {
                MakeOutOfSupply ();
            } else if (_outOfSupplyDays > 1) {
                MakeIsolated ();
            }
            HasFinishedActivation = false;
            UndoActivation();
            _outOfSupplyDays = value;

            // In clear weather Allied units are capped at one day, so they never reach isolation.
            if (Timeline.Instance.HasClearWeather() && Team == Team.Allied) {
                _outOfSupplyDays = Mathf.Min(_outOfSupplyDays, 1);
            }
            // A unit with one or more days short is marked finished for the turn.
            if (_outOfSupplyDays == 1) {
                MakeOutOfSupply ();
                HasFinishedActivation = true;
                FinishActivation();
            } else if (_outOfSupplyDays > 1) {
                MakeIsolated ();
                
                HasFinishedActivation = true;
                FinishActivation();
            }
        }
    }
    public bool HasSupplies() {
        return _outOfSupplyDays == 0;
    }
    public bool IsIsolated ()
    {
        return _outOfSupplyDays >= 2;
    }
    /// <summary>
    /// Three or more days short, checked together with whether the tile reports units of this
    /// unit's team.
    /// </summary>
    public bool LostStrengthOvernight()
    {
        return _outOfSupplyDays >= 3 && Tile.HasUnits(Team == Team.Allied ? Team.Allied : Team.Axis);
    }

    #endregion

    /// <summary>
    /// CanMove is true when the cant-move sprite is hidden. The setter toggles only when the sprite
    /// disagrees with the request; for example, setting false while the sprite is hidden shows it.
    /// </summary>
    public bool CanMove {
        get {
            return !_cantMoveSprite.gameObject.activeSelf;
        } set {
            if(_cantMoveSprite.gameObject.activeSelf == value) {
                MakeCantMove ();
            }
        }
    }

    /// <summary>
    /// Adds a day without supply.
    /// </summary>
    public void FuelShortage() {
        OutOfSupplyDays = OutOfSupplyDays + 1;
    }

	public UnitType UnitType {
		get { return unitType; }
	}

	public bool IsActive { get { return _isActivated == 0; } }

	#endregion

    #region PublicFunctions

    /// <summary>
    /// Only an idle unit (-1) can be activated; otherwise the call is ignored. Activation records
    /// the starting tile, and passing false returns the unit to idle from any state.
    /// </summary>
    public void Activate(bool activate) {
        if (activate) {
            if (_isActivated != -1) {
                return;
            }
            _isActivated = 0;
            _turnInitialTile = Tile;
        } else {
            _isActivated = -1;
        }
    }

    /// <summary>
    /// Moves 0 to 1 and marks the unit finished; in any other state it does nothing.
    /// </summary>
    public void FinishActivation() {
        if (_isActivated == 0) {
            _isActivated = 1;
            HasFinishedActivation = true;
        }
    }

    /// <summary>
    /// Only a unit in state 0 goes back to idle; a finished unit (1) stays finished.
    /// </summary>
    public void UndoActivation() {

        if (_isActivated != 0) {
            return;
        }
        _isActivated = -1;
    }

    public void Deactivate() {
        _isActivated = -1;
    }

    public void Commando ()
    {
        MakeCommando();
    }

    #endregion

    #region ModifierPattern

    readonly List<Modifier<Unit>> _modifiersUnit = new List<Modifier<Unit>>();
    readonly List<Modifier<Unit>> _modifiersZone = new List<Modifier<Unit>>();

    /// <summary>
    /// Picks the list by modifier type and adds a new T unless that list already holds an instance
    /// of exactly T. A list therefore never holds two modifiers of the same type.
    /// </summary>
    public void AddEffect<T>(ModType modifierType) where T : Modifier<Unit>, new() {

        var collection = modifierType == ModType.Unit ? _modifiersUnit : _modifiersZone;

        if (collection.Any(modIter => modIter.GetType() == typeof(T)))
            return;

        collection.Add (new T());
    }

    /// <summary>
    /// Removes the first instance of exactly T and returns at once. Returning right after Remove
    /// avoids changing the list while it is still being enumerated.
    /// </summary>
    public void RemoveEffect<T>(ModType modifierType) where T : Modifier<Unit>, new() {

        var collection = modifierType == ModType.Unit ? _modifiersUnit : _modifiersZone;

        foreach (var mod in collection.Where(modIter => modIter.GetType() == typeof(T)))
        {
            collection.Remove(mod);
            return;
        }
    }

    #endregion
    #region DEBUG
    [SerializeField]
    [Inspect]
    public string[] Actions;

    /// <summary>
    /// In the editor, draws a sphere showing the activation state: cyan for idle, yellow while
    /// acting, red once finished.
    /// </summary>
    void OnDrawGizmos()
    {
        if(_isActivated == -1)
            Gizmos.color = Color.cyan;
        if(_isActivated == 0)
            Gizmos.color = Color.yellow;
        if(_isActivated == 1)
            Gizmos.color = Color.red;
        Gizmos.DrawSphere(transform.position, 2f);
    }
    
    #endregion
}
