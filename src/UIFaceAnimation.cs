/*
 * Chooses which face sprite a head shows. Play sets a fixed face for most animations, while Idle
 * keeps cycling between faces 1 and 2 in Update. Every change goes through UpdateSprite, which
 * maps the index to a sprite name in the atlas.
 */
using UnityEngine;

public class UIFaceAnimation : MonoBehaviour
{
    public UISprite sprite;

    private EFaceAnimation currentAnim;
    private int spriteIndex;
    private int animStep;

    private float elapsedTime;
    private float animationTime;

    public int index
    {
        get { return this.spriteIndex; }
    }

    private void Update()
    {
        if (currentAnim == EFaceAnimation.Idle)
        {
            elapsedTime += Time.deltaTime;

            if (elapsedTime >= animationTime)
            {
                // Each step picks a face and how long to hold it. The six steps give face 2 for
                // 0.1 s, face 1 for 3 to 6 s, then faces 2, 1 and 2 for 0.1 s each, then face 1
                // for 3 to 6 s, after which animStep wraps to 0.
                switch (animStep)
                {
                    case 0:
                        spriteIndex = 2;
                        animationTime = 0.1f;
                        break;

                    case 1:
                        spriteIndex = 1;
                        animationTime = UnityEngine.Random.Range(3.0f, 6.0f);
                        break;

                    case 2:
                        spriteIndex = 2;
                        animationTime = 0.1f;
                        break;

                    case 3:
                        spriteIndex = 1;
                        animationTime = 0.1f;
                        break;

                    case 4:
                        spriteIndex = 2;
                        animationTime = 0.1f;
                        break;

                    case 5:
                        spriteIndex = 1;
                        animationTime = UnityEngine.Random.Range(3.0f, 6.0f);
                        break;
                }

                this.elapsedTime = 0.0f;
                animStep++;

                if (animStep > 5)
                {
                    animStep = 0;
                }

                UpdateSprite();
            }
        }
    }

    public void Play(EFaceAnimation anim)
    {
        // Idle starts on face 1, held for 3 to 6 s; the other cases set a fixed face that Update
        // leaves alone. An animation outside these cases keeps the previous spriteIndex.
        switch (anim)
        {
            case EFaceAnimation.Idle:
                spriteIndex = 1;
                animationTime = UnityEngine.Random.Range(3.0f, 6.0f);
                break;

            case EFaceAnimation.Damage: case EFaceAnimation.Dead:
                spriteIndex = 3;
                break;

            case EFaceAnimation.Laugh:
                spriteIndex = 4;
                break;

            case EFaceAnimation.Sleep: case EFaceAnimation.Stun:
                spriteIndex = 2;
                break;
        }

        currentAnim = anim;
        elapsedTime = 0.0f;
        animStep = 0;
        UpdateSprite();
    }

    public void UpdateSprite()
    {
        if (sprite != null)
        {
            // Index 2 gives Head#Face02. A name missing from the atlas falls back to Head#Face01,
            // and nothing changes when the sprite or its atlas is unset.
            string spriteName = string.Format("Head#Face{0:00}", spriteIndex);

            if (sprite.atlas != null)
            {
                if (sprite.atlas.GetSprite(spriteName) != null)
                {
                    sprite.spriteName = spriteName;
                }
                else
                {
                    sprite.spriteName = "Head#Face01";
                }
            }
        }
    }
}
