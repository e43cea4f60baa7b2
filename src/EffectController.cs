/*
 * Spawns effect prefabs at an anchor transform and starts their timed animation or particle
 * components. A lazily created singleton holds the prefab references; the Play overload keyed by
 * skill ID picks a prefab per skill and hit index and passes scaled timings to Create. Create
 * places the instance at the anchor and then detaches it. The other Play overload spawns any
 * prefab and can leave it parented.
 */
using UnityEngine;

public class EffectController : MonoBehaviour 
{
	static EffectController instance = default(EffectController);
	/// <summary>
	/// When no instance is set, the first access creates a new GameObject carrying this component;
	/// the setter does nothing.
	/// </summary>
	public static EffectController Instance
	{
		get
		{
			if (instance == null)
			{
				GameObject go = new GameObject("EffectController");
				instance = go.AddComponent<EffectController>();
			}
			return instance;
		}
		private set {}
	}
	
	public Transform effect_1010001, effect_1010002, effect_1010003, effect_1010007, effect_1010007_2, effect_1010009;
	public Transform effect_1020001;
	public Transform effect_1030001;
	public Transform effect_1040001;
	public Transform effect_1050002;
	public Transform effect_1060001, effect_1060002, effect_1060003, effect_1060004;
	public Transform effect_gold;
	public Transform effect_hit;
	public Transform effect_jackpot;
	public Transform effect_levelup;
	public Transform effect_potion;
	
	private Transform Create(Transform base_obj, Transform prefab, float anim_time, float emit_time)
	{
		Transform t = Instantiate(prefab) as Transform;
		// Parenting and zeroing local position and rotation copies the anchor's world pose;
		// unparenting afterward leaves the effect there without following the anchor.
		t.parent = base_obj;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.parent = null;
		
		AnimationEffect ae = t.GetComponent<AnimationEffect>();
		// A time of zero or less skips starting that component.
		if (ae != null && anim_time > 0)
			ae.Play(anim_time);
		
		ParticleEffect pe = t.GetComponent<ParticleEffect>();
		if (pe != null && emit_time > 0)
			pe.Play(emit_time);
		
		return t;
	}
	
	
	public static Transform Play(Transform base_obj, Transform prefab, bool attach)
	{
		Transform t = Instantiate(prefab) as Transform;
		t.parent = base_obj;
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		
		// With attach false the effect stays where the anchor was instead of moving with it.
		if (!attach)
			t.parent = null;
		
		AnimationEffect anim = t.GetComponent<AnimationEffect>();
		if (anim != null)
		{
			anim.Play();
		}
		return t;
	}
	
	public static void Play(Transform obj, int attacker_iid, int skill_rid, int index, float anim_time, float emit_time)
	{
		// Each listed skill spawns only for one hit index, 0 for most and 1 for 1020001; 1010004
		// and 1010008 reuse the 1010003 prefab, and the 10600xx cases and unlisted IDs spawn
		// nothing.
		switch (skill_rid)
		{
		case 1010001:
			if (index == 0)
				Instance.Create(obj, Instance.effect_1010001, anim_time, emit_time);
			break;
		case 1010002:
			if (index == 0)
				Instance.Create(obj, Instance.effect_1010002, anim_time, emit_time);
			break;
		case 1010003:
		case 1010004:
			if (index == 0)
				Instance.Create(obj, Instance.effect_1010003, anim_time, emit_time);
			break;
		case 1010007:
			if (index == 0)
			{
				// Two layers: the main effect gets 95% of the animation time, the second 135% with
				// no particle start. Example: anim_time 2 gives 1.9 and 2.7.
				Instance.Create(obj, Instance.effect_1010007, 0.95f * anim_time, emit_time);
				Instance.Create(obj, Instance.effect_1010007_2, 1.35f * anim_time, 0);
			}
			break;
		case 1010008:
			if (index == 0)
				Instance.Create(obj, Instance.effect_1010003, anim_time, emit_time);
			break;
		case 1010009:
			if (index == 0)
				Instance.Create(obj, Instance.effect_1010009, anim_time, emit_time);
			break;
		case 1020001:
			if (index == 1)
				Instance.Create(obj, Instance.effect_1020001, anim_time, emit_time * 0.5f);
			break;
		case 1030001:
			if (index == 0)
				Instance.Create(obj, Instance.effect_1030001, anim_time, emit_time);
			break;
		case 1060001:
			break;
		case 1060002:
			break;
		case 1060003:
			break;
		case 1060004:
			break;
		}
	}
}
