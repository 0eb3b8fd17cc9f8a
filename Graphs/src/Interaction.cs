/*
 * Abstract rule pairing an applicability test for a doer and receiver with its effect.
 */
using UnityEngine;

public abstract class Interaction {
    public abstract bool IsInteractionApplicable(IInteractable doer, IInteractable receiver);
    public abstract void ProcessInteraction(IInteractable doer, IInteractable receiver);
}
