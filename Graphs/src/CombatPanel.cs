/*
 * Runs the combat-result panel. CombatPlay resets the panel, picks the result music and blocks
 * input. It then fills the defender's terrain icons, puts one unit prefab in each slot widget and
 * starts CombatAnimation. That coroutine fires one shot per step until both sides' summed Strength
 * reaches zero, shows each shot as a miss, a terrain absorption or a hit, and then plays the death
 * and retreat effects. CloseCombatPlay must follow a CombatPlay, since originalUnits is only built
 * there. It clears the visuals, applies HitsReceived to the map units, may call a breakthrough,
 * and starts UpdateScene. UpdateScene moves surviving defenders to the retreat tile and then
 * invokes the stored callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DoozyUI;
using AdvancedInspector;
using System;

[AdvancedInspector]
public class CombatPanel : MonoBehaviour {

    #region - Attributes serialized on the editor -
    /// <summary>
    /// Root of the panel: CombatPlay shows it, CloseCombatPlay hides it, and most spawned effects
    /// are parented to its transform so their local positions share one space.
    /// </summary>
    [SerializeField, Inspect]
    private GameObject combatPanel;
    /// <summary>
    /// Its spriteName is switched between two panel backgrounds according to which team is
    /// attacking.
    /// </summary>
    [SerializeField, Inspect]
    private UISprite bkg;

    /// <summary>
    /// The label text must always parse as an integer, because DamageTakenAnimation adds one to it;
    /// CombatPlay resets it to "0". Its parent object is the panel hidden when that side retreats.
    /// </summary>
    [SerializeField, Inspect]
    private TMPro.TextMeshPro alliesHitsTaken;
    [SerializeField, Inspect]
    private TMPro.TextMeshPro axisHitsTaken;

    /// <summary>
    /// Slot widgets, one per unit on that side; CombatPlay turns off indices 0 to 2, so each array
    /// needs at least three entries.
    /// </summary>
    [SerializeField, Inspect]
    private UIWidget[] alliesUnits;
    [SerializeField, Inspect]
    private UIWidget[] axisUnits;

    /// <summary>
    /// Holds children named "0", "1" and "2" carrying icon sprites, looked up with FindChild by
    /// index string both for terrain icons and for absorbed-hit holes.
    /// </summary>
    [SerializeField, Inspect]
    private UIWidget alliesTerrain;
    [SerializeField, Inspect]
    private UIWidget axisTerrain;

    // Animations
    [SerializeField, Inspect]
    private GameObject deathAni;
    [SerializeField, Inspect]
    private GameObject xplode01Ani;
    [SerializeField, Inspect]
    private GameObject xplode02Ani;
    [SerializeField, Inspect]
    private GameObject xplode03Ani;
    /// <summary>
    /// The armour and infantry fire effects come in pairs; each shot picks one of the pair with
    /// Random.Range(0, 2).
    /// </summary>
    [SerializeField, Inspect]
    private GameObject fireArmour1Ani;
    [SerializeField, Inspect]
    private GameObject fireArmour2Ani;
    [SerializeField, Inspect]
    private GameObject fireInf1Ani;
    [SerializeField, Inspect]
    private GameObject fireInf2Ani;
    /// <summary>
    /// Retreat flags are faded in by RetreatAnimation for the defending side only when a retreat
    /// tile was given.
    /// </summary>
    [SerializeField, Inspect]
    private GameObject axisRetreat;
    [SerializeField, Inspect]
    private GameObject alliedRetreat;
    /// <summary>
    /// One of these prefabs is picked at random for every absorbed hit and every hit.
    /// </summary>
    [SerializeField, Inspect]
    private GameObject[] holesFx;

    // Close button
    [SerializeField, Inspect]
    private MenuButton _closeButton;
    /// <summary>
    /// Caption of the close button, greyed or whitened by CloseButtonEnabled.
    /// </summary>
    [SerializeField, Inspect]
    private TMPro.TextMeshPro _closeText;
    #endregion

    #region - Private Attributes -
    // store the units
    private List<Unit> units;
    /// <summary>
    /// Panel units whose starting TotalStrength is at most their HitsReceived; only these get the
    /// death animation after the exchange of fire.
    /// </summary>
    private List<Unit> unitsDestroyed;
    /// <summary>
    /// New CombatUnit objects built from each input of CombatPlay before the animation decrements
    /// fields on the inputs; CloseCombatPlay and UpdateScene read these entries, not the
    /// decremented inputs.
    /// </summary>
    private List<CombatUnit> originalUnits;

    // store sprites animated
    private List<UISprite> animationSprites;
    /// <summary>
    /// Floating counter objects spawned by DamageTakenAnimation; CombatPlay destroys any that still
    /// exist.
    /// </summary>
    private List<GameObject> animLabels;

    /// <summary>
    /// Stored by CombatPlay and handed unchanged to _callback at the end of UpdateScene.
    /// </summary>
    private List<Tile> _tiles;
    /// <summary>
    /// May be null, in which case UpdateScene finishes without notifying anyone.
    /// </summary>
    private Action<List<Tile>> _callback;

    // store coroutines
    private Coroutine animationCoroutine;

    /// <summary>
    /// Number of terrain icons shown. It is decremented for each absorbed hit, and the new value
    /// names the icon child that receives the hole, so icons fill from the last one backwards.
    /// </summary>
    private int absorptionSprites;
    /// <summary>
    /// A non-null value makes surviving defenders retreat and prevents the breakthrough in
    /// CloseCombatPlay.
    /// </summary>
    private Tile retreatTile;
    private Tile _combatTile;

    #endregion

    /// <summary>
    /// Both lists are built by CombatAnimation from the same CombatUnit objects passed to
    /// CombatPlay, split on whether the team equals Players.Instance.Attacker.
    /// </summary>
    private List<CombatUnit> attackerUnits;
    private List<CombatUnit> defenderUnits;

    // Attack Preview modal panel
    [SerializeField, Inspect]
    private CombatPreview _combatPreview;

    /// <summary>
    /// Set while one retreating unit is moving; UpdateScene polls it each frame and FinishedMoving
    /// clears it.
    /// </summary>
    private Unit _movingUnit;

    /// <summary>
    /// The lists are created here so that CombatPlay can always Clear and iterate them, even on the
    /// first combat.
    /// </summary>
    void Awake() {
        units = new List<Unit>();
        unitsDestroyed = new List<Unit>();
        animationSprites = new List<UISprite>();
        animLabels = new List<GameObject>();
    }

    /// <summary>
    /// Gets or sets the combat tile which started the combat action.
    /// </summary>
    /// <value>The combat tile.</value>
    public Tile CombatTile {
        get;
        set;
    }

    /// <summary>
    /// combatResult selects the music: -1 plays the lose track, 0 the tie track, and any other
    /// value the win track. Each side may have at most as many units as it has slot widgets. Every
    /// unit name must be at least seven characters long, because its last seven characters are cut
    /// off to form the path of the prefab under "Units/".
    /// </summary>
    [Inspect]
    public void CombatPlay(Action<List<Tile>> callback, List<Tile> tiles, List<CombatUnit> combatUnits, List<string> tileModifiers, Tile retreatTile, int combatResult) {

        // play a sound depending on result
        if(combatResult == -1) {
            SoundManager.Instance.PlayMusic(SoundManager.SoundType.CombatLose);
        } else if(combatResult == 0) {
            SoundManager.Instance.PlayMusic(SoundManager.SoundType.CombatTie);
        } else {
            SoundManager.Instance.PlayMusic(SoundManager.SoundType.CombatWin);
        }

        // disable input
        InputManager.Instance.InputEnabled = false;

        // assign the retreat tile
        this.retreatTile = retreatTile;

        // hide the retreat flags and hits taken panels
        axisRetreat.SetActive(false);
        alliedRetreat.SetActive(false);
        // Both hits-taken panels are shown again here, because a retreat in the previous combat
        // hid one of them.
        axisHitsTaken.transform.parent.gameObject.SetActive(true);
        alliesHitsTaken.transform.parent.gameObject.SetActive(true);

        // clean animation labels
        foreach(GameObject go in animLabels) {
            if(go != null) {
                Destroy(go);
            }
        }

        // destroy the units
        foreach(Unit unit in units) {
            Destroy(unit.gameObject);
        }

        // clean the lists
        units.Clear();
        unitsDestroyed.Clear();
        combatPanel.SetActive(true);

        // The terrain icons belong to the defender: an Allied attacker shows the Axis terrain
        // strip and the reverse. All three icons start disabled and only those used below are
        // enabled.
        UISprite[] terrainTiles = new UISprite[3];

        // depending on attacker and defender, show terrain spots
        if(Players.Instance.Attacker == Team.Allied) {
            bkg.spriteName = "IF_panel_combatResolutionAllied";

            alliesTerrain.gameObject.SetActive(false);

            axisTerrain.gameObject.SetActive(true);
            for(int i = 0; i < 3; i++) {
                terrainTiles[i] = axisTerrain.transform.FindChild(i.ToString()).GetComponent<UISprite>();
                terrainTiles[i].enabled = false;
            }

        } else {
            bkg.spriteName = "IF_panel_combatResolutionAxis";

            axisTerrain.gameObject.SetActive(false);

            alliesTerrain.gameObject.SetActive(true);
            for(int i = 0; i < 3; i++) {
                terrainTiles[i] = alliesTerrain.transform.FindChild(i.ToString()).GetComponent<UISprite>();
                terrainTiles[i].enabled = false;
            }
        }

        // depending on tile type, show icons related to terrain modifier for defender
        int index = 0;
        // Each modifier uses one icon, and forest or city use two. The loop stops once the icon
        // count reaches CombatTile.HitsAbsorbed. With ["forest"] and HitsAbsorbed 1, one icon is
        // shown. With HitsAbsorbed 3, two are shown. There are only three icons, so the modifiers
        // must not ask for more.
        foreach(string mod in tileModifiers) {
            terrainTiles[index].enabled = true;
            terrainTiles[index].spriteName = "IF_CR_icon_" + mod + "_single";
            index++;

            if(this.CombatTile != null && index == this.CombatTile.HitsAbsorbed) {
                break;
            }

            // if the terrain is forest or city, add a second icon
            if(mod == "forest" || mod == "city") {
                terrainTiles[index].enabled = true;
                terrainTiles[index].spriteName = "IF_CR_icon_" + mod + "_single";
                index++;

                if(this.CombatTile != null && index == this.CombatTile.HitsAbsorbed) {
                    break;
                }
            }
        }
        // This count limits how many attacking hits can be absorbed by terrain in CombatAnimation.
        absorptionSprites = index;

        // disable all effects icons
        for(int i = 0; i < 3; i++) {
            alliesUnits[i].gameObject.SetActive(false);
            axisUnits[i].gameObject.SetActive(false);
        }

        // These entries are built before the animation starts decrementing Strength, HitsScored
        // and HitsReceived on combatUnits.
        originalUnits = new List<CombatUnit>();

        foreach(CombatUnit unit in combatUnits) {
            originalUnits.Add(new CombatUnit(unit));
        }

        // show the units, according to type and get values
        int alliedCounter = 0;
        // Each counter is also written to CombatUnit.index, which later maps a combat unit back to
        // its slot widget for shot and explosion positions.
        int axisCounter = 0;
        foreach(CombatUnit u in combatUnits) {

            // Example: for a name of length 12, Remove(5) keeps the first five characters to form
            // the resource path.
            GameObject unit = (GameObject)Instantiate(Resources.Load("Units/" + u.Name.Remove(u.Name.Length - 7)));
            Unit unitScript = unit.GetComponent<Unit>();

            unitScript.TotalStrength = u.Strength;

            if(u.Team == Team.Allied) {

                alliesUnits[alliedCounter].gameObject.SetActive(true);

                unit.transform.parent = alliesUnits[alliedCounter].transform;
                unit.transform.localPosition = Vector3.zero;
                unit.transform.localScale = new Vector3(1f, 1.0f, 1f);

                u.index = alliedCounter;

                alliedCounter++;
            } else {

                axisUnits[axisCounter].gameObject.SetActive(true);

                unit.transform.parent = axisUnits[axisCounter].transform;
                unit.transform.localPosition = Vector3.zero;
                unit.transform.localScale = new Vector3(1f, 1.0f, 1f);

                u.index = axisCounter;

                axisCounter++;
            }
            // The whole prefab hierarchy, including the root, is moved to the "UI" layer.
            foreach(Transform child in unit.transform.GetComponentsInChildren<Transform>()) {
                child.gameObject.layer = LayerMask.NameToLayer("UI");
            }

            units.Add(unitScript);

            // Whether a unit dies is decided up front from the totals, not from the shots animated
            // later.
            if(unitScript.TotalStrength <= u.HitsReceived)
                unitsDestroyed.Add(unitScript);
        }

        alliesHitsTaken.text = "0";
        axisHitsTaken.text = "0";

        _tiles = tiles;

        _callback = callback;
        // The coroutine handle is kept in a field; CloseCombatPlay stops it along with every other
        // coroutine through StopAllCoroutines.
        animationCoroutine = StartCoroutine(CombatAnimation(combatUnits, tileModifiers));
    }

    /// <summary>
    /// Sums the total hits that each unit have if they are reduced to one strength
    /// </summary>
    /// <returns>The total hits.</returns>
    /// <param name="units">Units.</param>
    int SumTotalHits(List<CombatUnit> units) {
        // Sums the current Strength values; CombatAnimation treats the sum as the number of shots
        // a side still has to fire.
        int sum = 0;
        foreach(CombatUnit unit in units) {
            sum += unit.Strength;
        }

        return sum;
    }

    /// <summary>
    /// Each loop pass fires one shot from one unit and lowers its Strength by one. The loop ends
    /// when both sides' sums reach zero, so the total number of shots equals the starting Strength
    /// of all non-isolated units. Fields of the CombatUnit objects passed in are changed in place.
    /// </summary>
    IEnumerator CombatAnimation(List<CombatUnit> combatUnits, List<string> tileModifiers) {
        attackerUnits = combatUnits.Where(t => t.Team == Players.Instance.Attacker).ToList();
        defenderUnits = combatUnits.Where(t => t.Team != Players.Instance.Attacker).ToList();

        // Isolated units get Strength 0, so they never fire a shot in this animation.
        foreach(CombatUnit unit in combatUnits) {
            if(unit.IsIsolated()) {
                unit.Strength = 0;
            }
        }

        // hitsToDeal is the attacking side's remaining shots and hitsToTake is the defending
        // side's.
        int hitsToDeal = SumTotalHits(attackerUnits);
        int hitsToTake = SumTotalHits(defenderUnits);

        // Inside the loop, "attacker" is the unit firing this shot and "defender" is a target on
        // the other side that still has HitsReceived left; either side can fill either role.
        while((hitsToDeal > 0) || (hitsToTake > 0)) {

            // Shuffling first means FirstOrDefault picks a random eligible shooter and target on
            // every pass.
            Collections.MyShuffle(attackerUnits);
            Collections.MyShuffle(defenderUnits);

            // if the attacker cannot deal more hits, the defender produce a hit
            CombatUnit attacker = null;
            CombatUnit defender = null;            

            // When one side has no shots left, the other side fires. When both have shots,
            // Random.Range(0, 2) returns 0 or 1 and chooses between them. Strengths are never
            // negative, so the chosen side always has a unit with Strength above zero and the
            // shooter is not null.
            if(hitsToDeal <= 0) {
                attacker = defenderUnits.FirstOrDefault(unit => unit.Strength > 0);
                defender = attackerUnits.FirstOrDefault(unit => unit.HitsReceived > 0);
            }// else if defender cannot deal more hits,the attacker produce a hit
            else if(hitsToTake <= 0) {
                attacker = attackerUnits.FirstOrDefault(unit => unit.Strength > 0);
                defender = defenderUnits.FirstOrDefault(unit => unit.HitsReceived > 0);
            } // else select randomly between attacker and defender.
            else {
                if(UnityEngine.Random.Range(0, 2) == 1) {
                    attacker = defenderUnits.FirstOrDefault(unit => unit.Strength > 0);
                    defender = attackerUnits.FirstOrDefault(unit => unit.HitsReceived > 0);
                } else {
                    attacker = attackerUnits.FirstOrDefault(unit => unit.Strength > 0);
                    defender =defenderUnits.FirstOrDefault(unit => unit.HitsReceived > 0);
                }
            }

            // Show shooting animation
            int unitIndex = attacker.index;

            // z is -1 so the shot sprite is placed in front of the panel.
            Vector3 vec = new Vector3(0, 0, -1f);
            Quaternion quat = Quaternion.identity;

            // default implementation
            int fireAniIndex = UnityEngine.Random.Range(0, 2);
            // Armour fire is the default, and it is replaced by infantry fire below for any
            // non-armour unit.
            GameObject fireAni = (fireAniIndex == 1) ? fireArmour1Ani : fireArmour2Ani;

            // Axis shots start 150 to the left of the slot and allied shots 150 to the right,
            // mirrored by a 180 degree Y rotation, both 30 above. The displayed prefab's
            // TotalStrength also drops by one per shot.
            if(attacker.Team == Team.Axis) {
                vec.y = axisUnits[unitIndex].transform.localPosition.y + 30;
                vec.x = axisUnits[unitIndex].transform.localPosition.x - 150;
                axisUnits[unitIndex].transform.GetComponentInChildren<Unit>().TotalStrength--;
            } else {
                quat = Quaternion.Euler(0f, 180f, 0f);

                vec.y = alliesUnits[unitIndex].transform.localPosition.y + 30;
                vec.x = alliesUnits[unitIndex].transform.localPosition.x + 150;
                alliesUnits[unitIndex].transform.GetComponentInChildren<Unit>().TotalStrength--;
            }

            // if unit is inf
            if(attacker.Unit.UnitType != UnitType.Armour) {
                // Mech units also use the infantry fire effect here, although their sounds differ.
                fireAni = (fireAniIndex == 1) ? fireInf1Ani : fireInf2Ani;
            }

            // The sprite is added to animationSprites so CloseCombatPlay can destroy it; it is
            // drawn only after the first 0.05 s wait.
            GameObject fire = (GameObject)Instantiate(fireAni);
            animationSprites.Add(fire.GetComponent<UISprite>());
            fire.SetActive(true);
            fire.GetComponent<UISprite>().enabled = false;
            fire.transform.parent = combatPanel.transform;
            fire.transform.localScale = new Vector3(0.2f, 0.2f, 1f);
            fire.transform.localPosition = vec;
            fire.transform.localRotation = quat;

            // wait a little for be shown
            yield return new WaitForSeconds(0.05f);
            fire.GetComponent<UISprite>().enabled = true;

            yield return new WaitForSeconds(0.05f);

            // Check if the attack produce a hit
            if(attacker.Team == Players.Instance.Attacker && attacker.HitsScored > 0 && absorptionSprites > 0) {

                // Absorption is checked before the miss test. An attacking-team shooter therefore
                // spends its HitsScored on terrain icons first, while any icons remain, and each
                // absorbed hit uses up a scored hit but no HitsReceived on a target.
                if(attacker.Type == UnitType.Armour) {
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.FireUnitArmor);
                } else if(attacker.Type == UnitType.Inf) {
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.FireUnitInf);
                } else if(attacker.Type == UnitType.Mech) {
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.FireUnitMech);
                }

                // if absorbtion is enabled, takes the sprites for decreasing hits
                absorptionSprites--;
                // After the decrement, absorptionSprites is the child name used just below. With
                // two icons, the first absorbed hit lands on "1" and the second on "0".
                attacker.HitsScored--;
                GameObject holeEffect = (GameObject)Instantiate(holesFx[UnityEngine.Random.Range(0, holesFx.Length)]);
                animationSprites.Add(holeEffect.GetComponent<UISprite>());
                holeEffect.GetComponent<UISprite>().enabled = false;
                holeEffect.transform.parent = combatPanel.transform;
                holeEffect.transform.localScale = new Vector3(0.7f, 0.7f, 1f);

                // check if is allied or axis terrain for set the hit effect
                if(Players.Instance.Defender == Team.Allied) {
                    // The hole is placed on the defender's terrain strip, at a random offset of up
                    // to 10 units on each axis.
                    holeEffect.transform.parent = alliesTerrain.transform.FindChild(absorptionSprites.ToString());
                    holeEffect.transform.localPosition = (new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0f));
                    holeEffect.GetComponent<UISprite>().depth = 5;
                    holeEffect.transform.FindChild("top").GetComponent<UISprite>().depth = 6;
                } else {
                    holeEffect.transform.parent = axisTerrain.transform.FindChild(absorptionSprites.ToString());
                    holeEffect.transform.localPosition = (new Vector3(UnityEngine.Random.Range(-10, 10), UnityEngine.Random.Range(-10, 10), 0f));
                    holeEffect.GetComponent<UISprite>().depth = 5;
                    holeEffect.transform.FindChild("top").GetComponent<UISprite>().depth = 6;
                }

                yield return new WaitForSeconds(0.05f);
                holeEffect.SetActive(true);

            } else if(defender == null || attacker.Strength > attacker.HitsScored) { // Fire the impact 
                                                                                      // Set fire sound if nobody was hit
                if(attacker.Type == UnitType.Armour) {
                    // Miss branch, taken when there is no target or the shooter still has more
                    // Strength than HitsScored. A unit's misses therefore come first. With
                    // Strength 3 and HitsScored 1, shots one and two miss (3 > 1, 2 > 1) and the
                    // third hits (1 == 1).
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.FireUnitArmor);
                } else if(attacker.Type == UnitType.Inf) {
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.FireUnitInf);
                } else if(attacker.Type == UnitType.Mech) {
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.FireUnitMech);
                }
            } else if(defender != null) {

                // Hit branch. The counter animation is started and not awaited, so several can run
                // at once; each one reads the label's current value when it starts.
                if(defender.Team == Team.Axis)
                    StartCoroutine(DamageTakenAnimation(axisHitsTaken));
                else
                    StartCoroutine(DamageTakenAnimation(alliesHitsTaken));

                //Set hit got sound
                if(attacker.Type == UnitType.Armour)
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.HitTakenArmor);
                else if(attacker.Type == UnitType.Inf)
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.HitTakenInf);
                else
                    SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.HitTakenMech);

                // this attack made a hit
                defender.HitsReceived--;
                // These two decrements keep the hit totals in step, so a target is picked only
                // while it still has hits to take.
                attacker.HitsScored--;


                GameObject xplode = (GameObject)Instantiate(xplode01Ani);
                animationSprites.Add(xplode.GetComponent<UISprite>());
                xplode.SetActive(true);
                xplode.GetComponent<UISprite>().enabled = false;
                xplode.transform.parent = combatPanel.transform;
                xplode.transform.localScale = new Vector3(0.5f, 0.5f, 1f);


                // The explosion lands within 20 units of the target's slot, found through the
                // index set in CombatPlay.
                if(defender.Team == Team.Axis) {
                    xplode.transform.localPosition = axisUnits[defender.index].transform.localPosition + new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20), 0f);
                } else {
                    xplode.transform.localPosition = alliesUnits[defender.index].transform.localPosition + new Vector3(UnityEngine.Random.Range(-20, 20), UnityEngine.Random.Range(-20, 20), 0f);
                }

                // wait a little for the animation appears
                yield return new WaitForSeconds(0.05f);

                xplode.GetComponent<UISprite>().enabled = true;

                // leave a hole where the impact happened
                GameObject impactHole = (GameObject)Instantiate(holesFx[UnityEngine.Random.Range(0, holesFx.Length)]);
                animationSprites.Add(impactHole.GetComponent<UISprite>());
                impactHole.GetComponent<UISprite>().enabled = false;
                impactHole.transform.parent = combatPanel.transform;
                impactHole.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
                // The hole is left at the explosion's spot and is drawn after a further 0.05 s.
                impactHole.transform.localPosition = xplode.transform.localPosition;

                yield return new WaitForSeconds(0.05f);

                impactHole.SetActive(true);
            }

            // update unit strength
            attacker.Strength--;

            // destroy the fire
            yield return new WaitForSeconds(0.35f);
            // recalculate totals
            hitsToDeal = SumTotalHits(attackerUnits);
            hitsToTake = SumTotalHits(defenderUnits);
        } // end while

        // Deaths follow the exchange of fire; the units marked in CombatPlay are animated, not
        // those whose counts reached zero here.
        yield return new WaitForSeconds(0.1f);

        // destroy the units that were destroyed
        DestroyUnits();

        // show retreat flag depending on team
        if(retreatTile != null) {
            // The flag belongs to the defending side, whose hits-taken panel RetreatAnimation
            // hides.
            if(Players.Instance.Defender == Team.Axis) {
                RetreatAnimation(axisRetreat, axisHitsTaken.gameObject);
            } else {
                RetreatAnimation(alliedRetreat, alliesHitsTaken.gameObject);
            }
        }

        // update for tutorial
        if(PlayerPrefs.GetString("GameMode") == "Tutorial") {
            // In tutorial mode the tutorial is advanced as soon as the animation ends, before the
            // player closes the panel.
            TutorialManager.Instance.NextMove();
        }
    }

    /// <summary>
    /// Adds one to the label at once and spawns a copy that shows the old value. Over 26 steps
    /// about 0.01 s apart, the copy grows by 0.035 per step (0.91 in all) and fades.
    /// </summary>
    IEnumerator DamageTakenAnimation(TMPro.TextMeshPro label) {
        // get the total
        int value = int.Parse(label.text);

        // The copy shares the label's parent, scale and position, so it starts exactly over the
        // real counter.
        GameObject go = new GameObject();
        go.transform.parent = label.transform.parent;
        go.transform.localScale = label.transform.localScale;
        go.transform.localPosition = label.transform.localPosition;

        // add to global list for destroy it
        animLabels.Add(go);

        TMPro.TextMeshPro goLabel = go.AddComponent<TMPro.TextMeshPro>();
        goLabel.fontSize = label.fontSize;
        goLabel.color = label.color;
        goLabel.sortingOrder = label.sortingOrder;
        goLabel.isOrthographic = label.isOrthographic;

        // update text
        label.text = (value + 1).ToString();
        // The copy keeps showing the value from before the increment while it fades away.
        goLabel.text = value.ToString(); // set also actual value

        int div = 26;
        for(int i = 0; i < div; i++) {
            if(go != null) {
                // update scale
                go.transform.localScale = new Vector3(go.transform.localScale.x + 0.035f, go.transform.localScale.y + 0.035f, go.transform.localScale.z);
            }

            // update color
            Color color = goLabel.color;
            // Color.a ranges from 0 to 1: each step takes 10 of 255 off, so the floating label
            // fades as it grows.
            if(color.a >= 10 / 255f) {
                // Starting from alpha 1, 25 steps reach 5/255, so the last step leaves the alpha
                // unchanged.
                color.a -= 10 / 255f;
            }

            goLabel.color = color;

            yield return new WaitForSeconds(0.01f);
        }

        // The copy is destroyed when the loop ends; CombatPlay also destroys it through animLabels
        // if it still exists.
        Destroy(go);
    }

    /// <summary>
    /// One coroutine is started per destroyed unit, so all death animations play at the same time.
    /// </summary>
    void DestroyUnits() {
        if(unitsDestroyed.Count > 0) {
            foreach(Unit unit in unitsDestroyed) {
                StartCoroutine(DestroyUnitAnimation(unit));
            }
        }
    }

    /// <summary>
    /// The death effect is placed at the unit's slot widget position, and the unit is hidden after
    /// one second. The effect is kept in animationSprites until CloseCombatPlay destroys it.
    /// </summary>
    IEnumerator DestroyUnitAnimation(Unit unit) {
        GameObject deathAniGO = Instantiate(deathAni) as GameObject;
        animationSprites.Add(deathAniGO.GetComponent<UISprite>());
        deathAniGO.SetActive(true);
        deathAniGO.GetComponent<UISprite>().enabled = true;
        deathAniGO.transform.parent = combatPanel.transform;
        deathAniGO.transform.localScale = new Vector3(0.3f, 0.3f, 1f);
        deathAniGO.transform.localPosition = unit.transform.parent.localPosition;

        // Play sound
        if(unit.UnitType == UnitType.Armour) {
            SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.UnitDestroyedArmor);
        } else if(unit.UnitType == UnitType.Inf) {
            SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.UnitDestroyedInf);
        } else {
            SoundManager.Instance.PlayCombatEffect(SoundManager.SoundType.UnitDestroyedMech);
        }

        // The unit is deactivated, not destroyed; CloseCombatPlay or the next CombatPlay destroys
        // it.
        yield return new WaitForSeconds(1f);
        unit.gameObject.SetActive(false);

        yield return null;
    }

    /// <summary>
    /// Hides the hits-taken panel (the label's parent) and fades the flag from alpha 0 to 1 over
    /// 0.5 s with an NGUI TweenAlpha.
    /// </summary>
    void RetreatAnimation(GameObject retreat, GameObject hitsTaken) {
        hitsTaken.transform.parent.gameObject.SetActive(false); // hide hits taken

        retreat.SetActive(true);
        retreat.GetComponent<UISprite>().alpha = 0;
        TweenAlpha.Begin(retreat, 0.5f, 1f);
    }

    /// <summary>
    /// Toggles whether the close button can be pressed, greying its caption when it is disabled.
    /// </summary>
    public void CloseButtonEnabled(bool enabled) {
        _closeButton.isEnabled = enabled;
        // if the button is not enabled, show a grey color in the caption
        if(enabled) {
            _closeText.color = Color.white;
        } else {
            _closeText.color = Color.grey;
        }
    }

    /// <summary>
    /// Ends a combat shown by CombatPlay and needs originalUnits from it. It removes the panel
    /// visuals and stops every coroutine on this component before starting UpdateScene, so
    /// UpdateScene is not cut off.
    /// </summary>
    public void CloseCombatPlay() {
        // notify to the GameManager to terminate the command

        if(PlayerPrefs.GetString("GameMode") != "Tutorial") {
            // Outside tutorial mode the GameManager is told that the command has ended.
            GameManager.Instance.FinishedCommand();
        }

        // All three result tracks are stopped, since it is not stored which one CombatPlay
        // started.
        SoundManager.Instance.StopSound(SoundManager.SoundType.CombatTie);
        SoundManager.Instance.StopSound(SoundManager.SoundType.CombatLose);
        SoundManager.Instance.StopSound(SoundManager.SoundType.CombatWin);

        // destroy the units
        foreach(Unit unit in units) {
            // These are the panel's own prefab copies; the map units are reached through
            // originalUnits below.
            Destroy(unit.gameObject);
        }

        // clean the lists
        units.Clear();

        // destroy animation sprites
        foreach(UISprite sprite in animationSprites) {
            if(sprite != null && sprite.gameObject != null) {
                Destroy(sprite.gameObject);
            }
        }

        // StopAllCoroutines below also ends a CombatAnimation that is still running when the panel
        // is closed early.
        animationSprites.Clear();

        // stop all coroutines
        StopAllCoroutines();

        combatPanel.SetActive(false);

        // attackerWin stays true only if every defending unit ends with TotalStrength of zero or
        // less. For example, 2 strength with 2 HitsReceived reaches 0 and does not count as a
        // survivor.
        bool attackerWin = true;
        foreach(CombatUnit unit in originalUnits) {
            // after the result has been analized, activate units
            if(unit.Unit.Team == Players.Instance.Attacker) {
                // Units of the attacking team have their activation finished after combat.
                unit.Unit.Activate(true);
                unit.Unit.FinishActivation();
            }

            // update the strength
            unit.Unit.TotalStrength -= unit.HitsReceived;

            // HitsReceived is read from the entries built before the animation, because the
            // animation decremented HitsReceived on the CombatUnit objects passed to CombatPlay.
            if(unit.Unit.Team == Players.Instance.Defender && unit.Unit.TotalStrength > 0) {
                attackerWin = false;
            }
        }

        if(attackerWin && retreatTile == null) {
            // keey the combatTile in memory, and destroy once other tasks are completed (e.g. TutorialManager)
            if(PlayerPrefs.GetString("GameMode") == "Tutorial") {
                // A breakthrough happens only on a full win with no retreat tile. The tutorial and
                // game managers receive CombatTile before it is cleared below.
                TutorialManager.Instance.Breakthrough(CombatTile);
            } else {
                GameManager.Instance.Breakthrough(CombatTile, originalUnits.Select(obj => obj.Unit).ToList());
            }
        }

        // Input comes back at once, while the retreat moves in UpdateScene may still be running.
        StartCoroutine(UpdateScene());
        InputManager.Instance.InputEnabled = true;

        // Cleared only after the breakthrough calls above have used it.
        CombatTile = null;
    }

    /// <summary>
    /// Waits for each retreat move in turn and then invokes the callback with the tiles stored by
    /// CombatPlay.
    /// </summary>
    IEnumerator UpdateScene() {
        _movingUnit = null;

        // Without a retreat tile, the coroutine goes straight to the final wait and the callback.
        if(retreatTile != null) {
            // wait for the fade out
            yield return new WaitForSeconds(0.05f);
            // move the defender unit to the retreat tile and reduce the strength to the half
            foreach(CombatUnit unit in originalUnits) {
                if(unit.Unit != null && unit.Unit.TotalStrength > 0 && unit.Unit.Team == Players.Instance.Defender) {
                    // Only defending units with strength left retreat, one at a time, to
                    // retreatTile.
                    _movingUnit = unit.Unit;
                    GameMap.Instance.ActionRetreat(unit.Unit, retreatTile, FinishedMoving);
                    // FinishedMoving, called back from ActionRetreat, sets _movingUnit to null,
                    // which ends this per-frame wait.
                    while(_movingUnit != null) {
                        yield return new WaitForEndOfFrame();
                    }
                }
            }


        }

        // The callback runs 0.1 s after all retreats finish, or after start when there are none.
        yield return new WaitForSeconds(0.1f);
        if(_callback != null) {
            _callback.Invoke(_tiles);
        }
    }

    /// <summary>
    /// Callback for a finished retreat move. It finishes the moved unit's activation and then
    /// clears _movingUnit.
    /// </summary>
    void FinishedMoving() {
        _movingUnit.Activate(true);
        _movingUnit.HasFinishedActivation = true;
        _movingUnit.FinishActivation();
        // This must come last, because the lines above use _movingUnit and clearing it releases
        // UpdateScene's wait.
        _movingUnit = null;
    }
}
