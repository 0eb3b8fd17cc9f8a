/*
 * Acts as a static event hub: each game event is a delegate type, a static event of that type, and
 * a static raiser method that forwards its arguments to every subscribed handler. Publishers call
 * the raiser and subscribers attach with += on the event, so neither needs a reference to the
 * other or to an EventManager instance. Handlers run synchronously, in subscription order, before
 * the raiser returns.
 */
using UnityEngine;

public class EventManager : MonoBehaviour
{
    public delegate void UnitDestroyedHandler(Unit unit);
    /// <summary>
    /// Being static, the event keeps each subscribed object referenced until it unsubscribes with
    /// -=, even after a MonoBehaviour holding the handler is destroyed.
    /// </summary>
    public static event UnitDestroyedHandler UnitDestroyedEvent;
    public static void UnitDestroyed(Unit unit)
    {
        // The null check lets a raiser be called when nobody has subscribed, because invoking a
        // null event would throw NullReferenceException. Every raiser below repeats this pattern.
        if (UnitDestroyedEvent != null)
        {
            UnitDestroyedEvent(unit);
        }
    }

    public delegate void UnitMovedHandler(Unit unit, Tile tile);
    public static event UnitMovedHandler UnitMovedEvent;
    public static void UnitMoved(Unit unit, Tile tile)
    {
        if (UnitMovedEvent != null)
        {
            UnitMovedEvent(unit, tile);
        }
    }

    public delegate void UnitBreakthroughHandler(Unit unit, Tile tile);
    public static event UnitBreakthroughHandler UnitBreakthroughEvent;
    public static void UnitBreakthrough(Unit unit, Tile tile)
    {
        if (UnitBreakthroughEvent != null)
        {
            UnitBreakthroughEvent(unit, tile);
        }
    }
    public delegate void UnitCommandoHandler(Unit unit);
    public static event UnitCommandoHandler UnitCommandoEvent;
    public static void UnitCommando(Unit unit)
    {
        if (UnitCommandoEvent != null)
        {
            UnitCommandoEvent(unit);
        }
    }

    public delegate void UnitReplacementHandler(Unit unit);
    public static event UnitReplacementHandler UnitReplacementEvent;
    public static void UnitReplacement(Unit unit)
    {
        if (UnitReplacementEvent != null)
        {
            UnitReplacementEvent(unit);
        }
    }

    public delegate void TileActivatedHandler(Tile tile);
    public static event TileActivatedHandler TileActivatedEvent;
    public static void TileActivated(Tile tile)
    {
        if (TileActivatedEvent != null)
        {
            TileActivatedEvent(tile);
        }
    }

    public delegate void UndoHandler();
    public static event UndoHandler UndoEvent;
    public static void Undo()
    {
        // Undo and the other parameterless raisers carry no payload, so handlers must read any
        // state they need from elsewhere.
        if(UndoEvent != null)
        {
            UndoEvent();
        }
    }

    public delegate void CommitTurnHandler(bool pass);
    public static event CommitTurnHandler CommitTurnEvent;
    public static void CommitTurn(bool pass)
    {
        if (CommitTurnEvent != null)
        {
            CommitTurnEvent(pass);
        }
    }

    public delegate void CombatHandler(Tile tile);
    public static event CombatHandler CombatEvent;
    public static void Combat(Tile tile)
    {
        if (CombatEvent != null)
        {
            CombatEvent(tile);
        }
    }

    public delegate void TurnIndicatorHandler();
    public static event TurnIndicatorHandler TurnIndicatorEvent;
    public static void TurnIndicator()
    {
        if (TurnIndicatorEvent != null)
        {
            TurnIndicatorEvent();
        }
    }

    public delegate void ResignHandler();
    public static event ResignHandler ResignEvent;
    public static void Resign()
    {
        if (ResignEvent != null)
        {
            ResignEvent();
        }
    }

    public delegate void LanguageChangedHandler();
    public static event LanguageChangedHandler LanguageChangedEvent;
    public static void LanguageChanged()
    {
        if (LanguageChangedEvent != null)
        {
            LanguageChangedEvent();
        }
    }
}
