/*
 * Runs a looping demo. A unit sprite is reset, its background highlights switch on, it tweens to a
 * destination, the highlights switch off, and the cycle starts again. The class also pages through
 * a set of sprite pages by keeping only the current one active. On start it removes every
 * TextMeshPro child whose name contains "Touch".
 */
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[System.Serializable]
[AdvancedInspector]
public class BasicsScene : MonoBehaviour
{
    [Inspect]
    [SerializeField]
    private UISprite[] _pages;
    /// <summary>
    /// Index into _pages of the page shown. NextPage and PreviousPage do no bounds checks, so
    /// callers must stop at the first and last page.
    /// </summary>
    private int _currentPage;

    [SerializeField]
    [Inspect]
    private UISprite _unit;

    [SerializeField]
    [Inspect]
    private Transform _unitStart;

    [SerializeField]
    [Inspect]
    private Transform _unitDestination;

    [Inspect]
    [SerializeField]
    private float _unitSpeed;

    [SerializeField]
    [Inspect]
    private UISprite _bkgSelected;

    [SerializeField]
    [Inspect]
    private UISprite _bkgBottomSelected;

    private void Start()
    {
        StartCoroutine(UnitAnimation());

        // Passing true includes inactive children, so matching labels on hidden pages are removed
        // as well.
        var children = transform.GetComponentsInChildren<TMPro.TextMeshPro>(true);
        if (children != null && children.Length > 0)
        {
            foreach (TMPro.TextMeshPro child in children)
            {
                if (child.name.Contains("Touch"))
                {
                    Destroy(child.gameObject);
                }
            }
        }
    }

    private IEnumerator UnitAnimation()
    {
        while (true)
        {
            // One cycle takes 5 seconds: 1 s unhighlighted at the start, 1 s highlighted, 2 s
            // covering the 1-second tween plus a pause at the destination, then 1 s unhighlighted
            // before the unit snaps back.
            _unit.transform.localPosition = _unitStart.localPosition;
            _bkgSelected.enabled = false;
            _bkgBottomSelected.enabled = false;
            yield return new WaitForSeconds(1);

            _bkgSelected.enabled = true;
            _bkgBottomSelected.enabled = true;
            yield return new WaitForSeconds(1);

            TweenPosition.Begin(_unit.gameObject, 1, _unitDestination.localPosition);
            yield return new WaitForSeconds(2);

            _bkgSelected.enabled = false;
            _bkgBottomSelected.enabled = false;
            yield return new WaitForSeconds(1);
        }
    }

    public void NextPage()
    {
        _pages[_currentPage].gameObject.SetActive(false);
        _currentPage++;
        _pages[_currentPage].gameObject.SetActive(true);
    }

    public void PreviousPage()
    {
        _pages[_currentPage].gameObject.SetActive(false);
        _currentPage--;
        _pages[_currentPage].gameObject.SetActive(true);
    }

    public void ResetPages()
    {
        for (int i = 0; i < _pages.Length; i++)
        {
            _pages[i].gameObject.SetActive(false);
        }
        // The assignment inside the index resets _currentPage to 0 and shows the first page, so
        // paging restarts from the beginning.
        _pages[_currentPage = 0].gameObject.SetActive(true);
    }
}
