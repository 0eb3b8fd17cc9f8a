using UnityEngine;

public class IncreaseHit : Modifier<CombatUnit>
{
    public override int ApplyEffect(int attribute, string attributeName)
    {
        if (attributeName == "hitChance")
        {
            Debug.Log("Adding Hit Chance");
            return attribute + 1;
        }
        // Any attribute other than "hitChance" keeps the value passed in.
        return attribute;
    }
}
