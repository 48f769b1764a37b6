/*
 * Builds a scrollable list of selectable scenario entries and starts the chosen one through the
 * main menu. InitScenarios creates one child per non-hidden scenario, gives each a back-reference
 * (mms) to this window, and links their up/down navigation into a ring. HighlightScenario copies a
 * scenario into the preview object and enables the start button, while Show resets both each time
 * the window opens, so StartScenario does nothing until a highlight has happened since the last
 * Show.
 */
using IndustryModel.Data;
using IndustryModel.Setup;
using System.Collections.Generic;
using UnityEngine;

public class MainMenuScenario : BaseWindow
{
    public UIGrid scenarioGrid;
    public ScenarioChoice choicePrefab;
    public ScenarioChoice currentScenario;
    public UIButton btBack, btStart;
    public MainMenu mm;
    public UIScrollView scrollview;

    protected override void Start()
    {
        base.Start();
        EventDelegate.Add(btBack.onClick, Hide);
        EventDelegate.Add(btClose.onClick, Hide);
        EventDelegate.Add(btStart.onClick, StartScenario);
    }

    public void StartScenario()
    {
        // The preview object's active flag marks that a scenario has been highlighted: Show clears
        // it and HighlightScenario sets it, so a start click before any highlight is ignored.
        if (!currentScenario.gameObject.activeSelf)
        {
            return;
        }

        mm.StartScenario(currentScenario.Scenario);
    }

    /// <summary>
    /// Skips the highlight check and the preview, starting the given entry's scenario at once.
    /// </summary>
    public void StartScenarioDirect(ScenarioChoice sc)
    {
        mm.StartScenario(sc.Scenario);
    }

    public override void Show()
    {
        base.Show();

        // Both the collider and the visual state are switched, because disabling the collider
        // stops clicks while SetState only changes the look.
        btStart.GetComponent<Collider>().enabled = false;
        btStart.SetState(UIButtonColor.State.Disabled, true);

        currentScenario.gameObject.SetActive(false);
    }

    public void HighlightScenario(ScenarioChoice sc)
    {
        currentScenario.gameObject.SetActive(true);
        currentScenario.Scenario = sc.Scenario;
        btStart.GetComponent<Collider>().enabled = true;
        btStart.SetState(UIButtonColor.State.Normal, true);

        // With a controller, the highlighted entry is centred so it stays in view; a scroll view
        // without a UICenterOn component is left where it is.
        if (InputControl.ControllerActive)
        {
            var co = scrollview.GetComponent<UICenterOn>();
            if (co != null)
            {
                co.CenterOnAdv(sc.transform);
            }
        }
    }

    public void InitScenarios()
    {
        // Counting from 1 yields names with two-digit prefixes, for example the third visible
        // scenario becomes "03_" followed by its key; from 100 on the prefix has three digits.
        int cnt = 1;
        var list = new List<ScenarioChoice>();

        foreach (var k in BaseGameData.inst.scenario.Keys)
        {
            if (BaseGameData.inst.scenario[k].Hidden)
            {
                continue;
            }

            var go = NGUITools.AddChild(scenarioGrid.gameObject, choicePrefab.gameObject);
            var so = go.GetComponent<ScenarioChoice>();
            // Hidden scenarios are skipped before this point, so startsSelected goes to the first
            // visible entry.
            if (cnt == 1)
            {
                UIKeyNavigation ukn = go.GetComponent<UIKeyNavigation>();
                if (ukn != null)
                {
                    ukn.startsSelected = true;
                }
            }
            so.Scenario = BaseGameData.inst.scenario[k];
            so.mms = this;
            list.Add(so);

            go.name = string.Format("{0:D2}_{1}", cnt++, k);

            UIEventListener.Get(go).onScroll += HandleScroll;
        }

        // Second pass wires each entry's up and down targets into a ring: with three entries,
        // entry 0 goes up to entry 2 and down to entry 1, and entry 2 goes down to entry 0; a
        // single entry points to itself both ways.
        cnt = 0;
        while (cnt < list.Count)
        {
            UIKeyNavigation ukn = list[cnt].GetComponent<UIKeyNavigation>();
            if (ukn != null)
            {
                if (cnt > 0)
                {
                    ukn.onUp = list[cnt - 1].gameObject;
                }
                else
                {
                    ukn.onUp = list[list.Count - 1].gameObject;
                }

                if (cnt < list.Count - 1)
                {
                    ukn.onDown = list[cnt + 1].gameObject;
                }
                else
                {
                    ukn.onDown = list[0].gameObject;
                }
            }
            cnt++;
        }

        // Under the controller scheme, hover starts on the first created entry.
        if (UICamera.currentScheme == UICamera.ControlScheme.Controller)
        {
            UICamera.hoveredObject = list[0].gameObject;
        }

        // Asks the grid to lay out the newly added children.
        scenarioGrid.repositionNow = true;
    }

    /// <summary>
    /// Forwards scroll events from the entries to the scroll view, so scrolling over an entry still
    /// moves the list.
    /// </summary>
    void HandleScroll(GameObject go, float delta)
    {
        scrollview.Scroll(delta);
    }
}
