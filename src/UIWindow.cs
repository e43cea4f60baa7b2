/*
 * Marks a UI window. It broadcasts its enabling and disabling through Messenger so listeners can
 * track open windows. It pushes itself back along z according to its depth. It can also stop or
 * restart emission of its child particle systems.
 */
using UnityEngine;

[AddComponentMenu("Renvanix/UI/UIWindow")]
public class UIWindow : MonoBehaviour
{
    /// <summary>
    /// 현재 맨 앞에 들어올 윈도우
    /// </summary>
    public int depth;

    protected ParticleSystem[] particleSystems;

    public bool cullingParticle = true;

    void Awake()
    {

    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnEnable()
    {
        // The message is sent even when no one is listening.
        Messenger<UIWindow>.Broadcast("OnEnableUIWindow", this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    void OnDisable()
    {
        Messenger<UIWindow>.Broadcast("OnDisableUIWindow", this, MessengerMode.DONT_REQUIRE_LISTENER);
    }

    public void OnChangeDepth()
    {
        // Each depth step moves the window 150 units back on z; depth 2 gives z = -300.
        gameObject.transform.localPosition = new Vector3(gameObject.transform.localPosition.x, gameObject.transform.localPosition.y, -150 * depth);
    }

    public void SetActiveParticle(bool active)
    {
        if (cullingParticle == false)
            return;

        // The particle systems are looked up again on each call, including inactive children.
        particleSystems = gameObject.GetComponentsInChildren<ParticleSystem>(true);

        foreach (var item in particleSystems)
        {
            if (item == null)
                continue;

            if (item.gameObject == null)
                continue;

            // Systems under a DontCullingByWindow component are left untouched.
            var controls = item.GetComponentsInParent<DontCullingByWindow>(true);

            if (controls.Length > 0)
                continue;

            // When stopping, inactive systems are skipped; when starting, every system is cleared
            // and its emission turned on.
            if (item.gameObject.activeInHierarchy || active)
            {
                item.Clear();
                item.enableEmission = active;
            }
        }
    }
}
