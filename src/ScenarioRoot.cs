/*
 * Runs a scripted battle scene. One ScenarioRoot instance finds its system, scene and UI roots,
 * spawns actors on demand and plays timed actions for each script line. UIScenarioScript gathers
 * the actions for its current line and starts PlayActions here; when the list empties, PlayActions
 * calls Continue so the line is shown. The static scenarioEnumID slot, set by ClearDungeon,
 * decides in OnEndScript whether Work starts again or the object deactivates, and deactivation
 * runs OnDisable, which destroys actors and despawns the "Scenario" pool.
 */
using UnityEngine;

using System;
using System.Collections;
using System.Collections.Generic;
using PathologicalGames;

public partial class ScenarioRoot : MonoBehaviour
{
    /// <summary>
    /// Set by the first Awake to run; later copies destroy their own game object, so Instance
    /// points at the first one.
    /// </summary>
    static ScenarioRoot instance;
    public static ScenarioRoot Instance
    {
        get
        {
            return instance;
        }
    }


    Transform systemRoot;
    Transform sceneRoot;
    Transform uiRoot;

    Dictionary<string, ScenarioActor> actors = new Dictionary<string, ScenarioActor>();
    public BattleCamera battleCamera;
	public UIScenarioScript uiScript;

    void Awake()
    {
        if (instance == null)
        {
            instance = this;

            Transform cachedTransform = gameObject.transform;
            systemRoot = GameObjectHelper.Search(cachedTransform, "[System] Scenario");
            sceneRoot = GameObjectHelper.Search(cachedTransform, "[Scene] Scenario");
            uiRoot = GameObjectHelper.Search(cachedTransform, "[UI] Scenario");

            // Wiring the end-of-script callback here means the UI reports back through OnEndScript
            // when the script finishes.
            uiScript = GameObjectHelper.Search(uiRoot, "UIPortraitScript").GetComponent<UIScenarioScript>();
            uiScript.callbackScriptEnd = new UIPortraitScript.ScriptEndEventFunction(OnEndScript);

            Transform cameraRoot = GameObjectHelper.Search(sceneRoot, "[Camera] Battle");
            battleCamera = cameraRoot.GetComponent<BattleCamera>();

            // Slot 0 must exist, because OnDisable, ClearDungeon and isExsit all index it
            // directly.
            if(scenarioEnumID.Count <1)
            {
                scenarioEnumID.Add(string.Empty);
            }

        }
        else
        {
            Destroy(gameObject);
        }
    }

    string background = string.Empty;

    void OnEnable()
    {
        // One of three forest backgrounds is picked at random each time the object is enabled.
        string[] backs = new string[] { "Battle_Forest01", "Battle_Forest02", "Battle_Forest03" };
        StartCoroutine(Work(backs[UnityEngine.Random.Range(0, backs.Length)]));
        Messenger<string>.Broadcast("PlaySound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnDisable()
    {
        // A duplicate destroyed in Awake also gets OnDisable; returning early stops it from
        // clearing the live instance's actors and shared state.
        if (instance != this)
        {
            return;
        }

        foreach (KeyValuePair<string, ScenarioActor> kv in actors)
        {
            Destroy(kv.Value.gameObject);
        }
        actors.Clear();

        uiScript.scenario = null;
        // Emptying slot 0 makes isExsit false until ClearDungeon sets it again.
        scenarioEnumID[0] = string.Empty;
        StopCoroutine("PlayActions");

        PoolManager.Pools["Scenario"].DespawnAll();

        Messenger<string>.Broadcast("StopSound", "Battle", MessengerMode.DONT_REQUIRE_LISTENER);
    }

    /// <summary>
    /// Only index 0 is used; it holds the enum id of the pending scenario text, or empty when there
    /// is none.
    /// </summary>
    public static List<string> scenarioEnumID = new List<string> { string.Empty };
    public static void ClearDungeon(uint dungeonID)
    {
        // For example, dungeonID 3 looks up "WAVE_BATTLESCRIPT_SCENARIO_3"; if there is no entry,
        // slot 0 becomes empty.
        DataLocalization scenario = DataLocalization.GetByEnumID(string.Format("WAVE_BATTLESCRIPT_SCENARIO_{0}", dungeonID));
        scenarioEnumID[0] = scenario == null ? string.Empty : DataLocalization.GetEnumIDByID(scenario.GetID());
    }

    public static bool isExsit
    {
        get 
        {
            return !string.IsNullOrEmpty(scenarioEnumID[0]) && DataLocalization.GetByEnumID(scenarioEnumID[0]) != null;
        }
    }

    /// <summary>
    /// Creates an actor once per id and returns the cached one on repeat calls. side is cast to an
    /// index into the two spawn roots, and spawn selects the starting marker.
    /// </summary>
    ScenarioActor AddActor(string id, EActorSide side = EActorSide.MaxSide, string spawn = "Start")
    {
        if (actors.ContainsKey(id))
        {
            return actors[id];
        }

        string[] spawnRoot = new string[] { "AllyActors", "EnemyActors" };
        Transform posTable = GameObjectHelper.Search(systemRoot, "Positions");

        DataActor dataActor = DataActor.GetByEnumID(id);
        GameObject prefab = ResourceHelper.Load("Prefab/Battle/BattleActor", true) as GameObject;
        prefab.name = string.Concat(dataActor.GetNAME(), "[", side.ToString(), "]");
        prefab.transform.parent = GameObjectHelper.Search(systemRoot, spawnRoot[(int)side]);
        prefab.transform.localScale = Vector3.one	;

        string path = string.Concat("Prefab/Character/", (ERace)(int)dataActor.GetRACE(), "/", dataActor.GetPREFAB_NAME());
        GameObject model = ResourceHelper.Load(path, true) as GameObject;
        model.transform.parent = prefab.transform.FindChild("Resize");
        model.transform.localScale = CommonDefine.BATTLE_ACTOR_SCALE;
        model.AddComponent<ShakeTransform>();

        ScenarioActor actor = prefab.AddComponent<ScenarioActor>();

        // idx counts the actors already on the same side, so each new actor takes the next
        // numbered slot.
        int idx = 0;
        foreach (KeyValuePair<string, ScenarioActor> kv in actors)
        {
            if (kv.Value.side == side)
            {
                ++idx;
            }
        }

        // For example, with two allies present and spawn "Start", the marker is "AllyStart03".
        string startPos = string.Format("{0}{1}{2}", side.ToString(), spawn, (idx+1).ToString("00"));

        actor.cachedTransform.localPosition = GameObjectHelper.Search(posTable, startPos).localPosition;
        // Allies face -forward and every other side faces +forward, so the two sides look at each
        // other.
        actor.cachedTransform.localRotation = side == EActorSide.Ally ? Quaternion.LookRotation(-Vector3.forward) : Quaternion.LookRotation(Vector3.forward);

        actor.dataActor = dataActor;
        actor.side = side;
        actor.idx = idx;
        actor.gameObject.SetActive(true);
        actor.ChangeState("Idle");

        actors.Add(id, actor);

        return actors[id];
    }

    /// <summary>
    /// If a scenario id is pending, the camera shakes and Work starts with background. Otherwise
    /// the object deactivates, which runs the cleanup in OnDisable.
    /// </summary>
    void OnEndScript(string id)
    {
        if (scenarioEnumID[0] != string.Empty)
        {
			battleCamera.PlayShake(0.2f, 0.5f);
			StartCoroutine(Work(background));
        }
		else
		{
			gameObject.SetActive(false);
		}
    }

    public IEnumerator PlayActions(List<ScenarioAction> actions)
    {
        // Starts at 0 so no unelapsed time is applied. Time gathers in delta and is
        // only applied once it passes 0.1 seconds, so actions advance in steps of about 0.1
        // seconds instead of every frame.
        float delta = 0;
        while(true)
        {
            // The first step comes only after more than 0.1 seconds of frame time has built up,
            // because delta starts at 0.
            if (delta > 0.1f)
            {
                for (int idx = 0, max = actions.Count; idx < max; ++idx)
                {
                    // A negative accumulate means the action is still waiting out its delay.
                    // UIScenarioScript sets it to -(delay + 0.1).
                    if (actions[idx].accumulate < 0)
                    {
                        actions[idx].accumulate += delta;
                        if (actions[idx].accumulate < 0)
                        {
                            continue;
                        }

                        if (actions[idx].type == ScenarioDef.Action.Type.Show)
                        {
                            // value names the side. The actor spawns at "<side>Start<nn>" and
                            // walks to "<side><nn>"; for example, idx 0 on the Enemy side walks to
                            // "Enemy01".
                            ScenarioActor actor = AddActor(actions[idx].owner, (EActorSide)(int)EnumHelper.EnumValue(typeof(EActorSide), actions[idx].value, EActorSide.MaxSide.ToString()));
                            if (actor != null)
                            {
                                Transform posTable = GameObjectHelper.Search(systemRoot, "Positions");
                                string name = string.Format("{0}{1}", actor.side.ToString(), (actor.idx + 1).ToString("00"));
                                Vector3 dest = GameObjectHelper.Search(posTable, name).localPosition;

                                actor.ChangeState("Move", dest);
                            }
                        }
                        else if(actions[idx].type == ScenarioDef.Action.Type.Out)
                        {
                            if (actors.ContainsKey(actions[idx].owner))
                            {
                                Transform posTable = GameObjectHelper.Search(systemRoot, "Positions");
                                // Sends the actor back to the start marker it spawned at.
                                string name = string.Format("{0}Start{1}", actors[actions[idx].owner].side.ToString(), (actors[actions[idx].owner].idx + 1).ToString("00"));
                                Vector3 dest = GameObjectHelper.Search(posTable, name).localPosition;

                                actors[actions[idx].owner].ChangeState("Move", dest);
                            }
                        }
                        else if (actions[idx].type == ScenarioDef.Action.Type.Move)
                        {
                            if (actors.ContainsKey(actions[idx].owner))
                            {
                                Transform posTable = GameObjectHelper.Search(systemRoot, "Positions");
                                // value is inserted between the side and the slot number, so value
                                // "Front" for Ally idx 1 targets "AllyFront02".
                                string name = string.Format("{0}{1}{2}", actors[actions[idx].owner].side.ToString(), actions[idx].value, (actors[actions[idx].owner].idx + 1).ToString("00"));
                                Vector3 dest = GameObjectHelper.Search(posTable, name).localPosition;

                                actors[actions[idx].owner].ChangeState("Move", dest);
                            }
                        }
                        else if (actions[idx].type == ScenarioDef.Action.Type.Attack)
                        {
                            if (actors.ContainsKey(actions[idx].owner))
                            {
                                List<ScenarioActor> targets = new List<ScenarioActor>();
                                // Target ids with no spawned actor are dropped without error.
                                for (int tidx = 0, tmax = actions[idx].targets.Length; tidx < tmax; ++tidx)
                                {
                                    if (actors.ContainsKey(actions[idx].targets[tidx]))
                                    {
                                        targets.Add(actors[actions[idx].targets[tidx]]);
                                    }
                                }

                                ScenarioActor.StateAttack.Data data = new ScenarioActor.StateAttack.Data();
                                data.targets = targets.ToArray();

                                // value holds "attackAnim;damageAnim". Either part can be left
                                // out, and empty parts are removed before indexing.
                                string[] values = actions[idx].value.Split(new string[] { ";" }, StringSplitOptions.RemoveEmptyEntries);
                                if (values.Length > 0)
                                {
                                    data.ownerAttackAnim = values[0];
                                }
                                if (values.Length > 1)
                                {
                                    data.targetDamageAnim = values[1];
                                }

                                actors[actions[idx].owner].ChangeState("Attack", data);
                            }
                        }
                        else if (actions[idx].type == ScenarioDef.Action.Type.Skill)
                        {
                            if (actors.ContainsKey(actions[idx].owner))
                            {
                                List<ScenarioActor> targets = new List<ScenarioActor>();
                                for (int tidx = 0, tmax = actions[idx].targets.Length; tidx < tmax; ++tidx)
                                {
                                    if (actors.ContainsKey(actions[idx].targets[tidx]))
                                    {
                                        targets.Add(actors[actions[idx].targets[tidx]]);
                                    }
                                }

                                actors[actions[idx].owner].ChangeState("Skill", targets.ToArray());
                            }
                        }
                        else if (actions[idx].type == ScenarioDef.Action.Type.Dead)
                        {
                            if (actors.ContainsKey(actions[idx].owner))
                            {
                                actors[actions[idx].owner].ChangeState("Dead");
                            }
                        }

                        // The duration count restarts at the step the action fires. For example,
                        // delay 0 gives -0.1; a 0.12 step fires it, resets it to 0, then adds
                        // 0.12.
                        actions[idx].accumulate = 0;
                    }

                    actions[idx].accumulate += delta;
                    if (actions[idx].accumulate >= actions[idx].duration)
                    {
                        // max was cached before the loop, so removing an item shifts later
                        // indices. Breaking stops the loop, and the actions after it are handled
                        // on the next step.
                        actions.RemoveAt(idx);
                        break;
                    }
                }

                delta = 0;
            }

            delta += Time.deltaTime;
            if (actions.Count <= 0 )
            {
                break;
            }

            yield return null;
        }

        // Runs only once every action has finished and been removed.
        uiScript.Continue();
    }
}
