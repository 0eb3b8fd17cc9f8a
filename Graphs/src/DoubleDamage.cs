using UnityEngine;

public class DoubleDamage : Modifier<Unit>
{
    public override float ApplyEffect(float attribute, string attributeName)
    {
        if (attributeName == "range")
        {
            Debug.Log("Doubling!");
            return attribute * 2f;
        }
        // Any attribute other than "range" keeps the value passed in.
        return attribute;
    }
}
