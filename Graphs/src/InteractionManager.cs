/*
 * Dispatches a doer-receiver pair to the first registered Interaction whose test accepts it, in
 * registration order, and logs which one ran or that none applied.
 */
using System.Collections.Generic;
using UnityEngine;

public class InteractionManager : Singleton<InteractionManager>
{
    private List<Interaction> interactions;

    public void RegisterInteraction(Interaction interaction)
    {
        // The list is created on first registration, so calling ProcessInteraction before any
        // registration throws on the null list.
        if (interactions == null)
            interactions = new List<Interaction>();

        interactions.Add(interaction);
    }

    public void ProcessInteraction(IInteractable doer, IInteractable receiver)
    {
        Debug.Log("Processing interation between " + doer.GetType() + " and " + receiver.GetType());

        foreach (Interaction interaction in this.interactions)
        {
            if (!interaction.IsInteractionApplicable(doer, receiver))
                continue;

            Debug.Log(interaction.GetType() + " was chosen");
            interaction.ProcessInteraction(doer, receiver);
            return;
        }

        Debug.Log("No interaction could be applied");
    }
}
