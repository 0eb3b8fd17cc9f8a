/*
 * Draws a victory-point bar: two fill lines with limit markers and numbers at their ends, plus a
 * marker for net victory points placed between the limits in proportion. Start hides both lines
 * for The Endgame and deactivates the whole object for Race to the Meuse. Manage sets the fills,
 * numbers and positions, using fixed values for The Endgame. For other scenarios it derives them
 * from each side's victory points to win on the current day.
 */
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector]
public class VictoryLine : MonoBehaviour
{
    [SerializeField, Inspect]
    private UISprite leftLine;

    [SerializeField, Inspect]
    private UISprite rightLine;

    [SerializeField, Inspect]
    private UISprite leftLimit;

    [SerializeField, Inspect]
    private UISprite rightLimit;

    [SerializeField, Inspect]
    private UISprite vpLimit;

    [SerializeField, Inspect]
    private NumberImage leftNumber;

    [SerializeField, Inspect]
    private NumberImage rightNumber;

    [SerializeField, Inspect]
    private NumberImage vpNumber;

    private void Start()
    {
        if (Scenario.Instance.ScenarioName == "The Endgame")
        {
            leftLine.gameObject.SetActive(false);
            rightLine.gameObject.SetActive(false);
        }
        else if(Scenario.Instance.ScenarioName == "Race to the Meuse")
        {
            this.gameObject.SetActive(false);
        }

    }

    public void Manage()
    {
        if (Scenario.Instance.ScenarioName == "Race to the Meuse")
            return;

        if (Scenario.Instance.ScenarioName == "The Endgame")
        {
            leftLine.fillAmount = 0.25f;
            rightLine.fillAmount = 0.4f;

            leftNumber.Number = -10;
            rightNumber.Number = 10;
        }
        else
        {
            // Each victory point is worth 0.016 of a line's fill. Example: if the Allies need 20,
            // the left fill is 0.1 + 0.32 = 0.42. If the Axis need 40, the right fill is (65 - 40)
            // * 0.016 = 0.4.
            leftLine.fillAmount = 0.1f + Scenario.Instance.VPToWin(Team.Allied, Timeline.Instance.CurrentDay) * 0.016f;
            rightLine.fillAmount = (65 - Scenario.Instance.VPToWin(Team.Axis, Timeline.Instance.CurrentDay)) * 0.016f;

            leftNumber.Number = Scenario.Instance.VPToWin(Team.Allied, Timeline.Instance.CurrentDay);
            rightNumber.Number = Scenario.Instance.VPToWin(Team.Axis, Timeline.Instance.CurrentDay);
        }
        
        vpNumber.Number = VPManager.Instance.NetVP;

        // The left limit sits at the left line's x plus width times fill. The right limit is
        // measured leftward from the right line's x by the same rule.
        leftLimit.transform.localPosition = new Vector3(leftLine.transform.localPosition.x + leftLine.GetComponent<UISprite>().width * leftLine.fillAmount, leftLimit.transform.localPosition.y, leftLimit.transform.localPosition.z);
        rightLimit.transform.localPosition = new Vector3(rightLine.transform.localPosition.x - rightLine.GetComponent<UISprite>().width * rightLine.fillAmount, rightLimit.transform.localPosition.y, rightLimit.transform.localPosition.z);

        leftNumber.transform.localPosition = new Vector3(leftLimit.transform.localPosition.x, leftNumber.transform.localPosition.y, leftNumber.transform.localPosition.z);
        rightNumber.transform.localPosition = new Vector3(rightLimit.transform.localPosition.x, rightNumber.transform.localPosition.y, rightNumber.transform.localPosition.z);

        

        // The VP marker is placed by linear interpolation between the limits. Example: limits at x
        // 0 and 200 with numbers -10 and 10, and net VP 5, give 200 * 15 / 20 = 150.
        float totalDistance = rightLimit.transform.localPosition.x - leftLimit.transform.localPosition.x;
        totalDistance = totalDistance * (vpNumber.Number - leftNumber.Number) / (rightNumber.Number - leftNumber.Number);

        vpLimit.transform.localPosition = new Vector3(leftLimit.transform.localPosition.x + totalDistance, vpLimit.transform.localPosition.y, vpLimit.transform.localPosition.z);

        vpNumber.transform.localPosition = new Vector3(vpLimit.transform.localPosition.x, vpNumber.transform.localPosition.y, vpNumber.transform.localPosition.z);
    }

}
