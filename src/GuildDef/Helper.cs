/*
 * Returns the given name if the atlas has a sprite with that name; otherwise, or when the atlas is
 * null, it returns the replacement.
 */
using UnityEngine;

namespace GuildDef {
    static class Helper {
        public static string EmblemValue(UIAtlas atlas, string name, string NotExistReplacement) {
            if (atlas != null) {
                for (int i = 0, count = atlas.spriteList.Count; i < count; i++) {
                    if (atlas.spriteList[i].name == name) {
                        return name;
                    }
                }
            }
            return NotExistReplacement;
        }
    }
}
