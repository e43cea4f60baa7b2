/*
 * Battle kinds and four difficulty tabs, with each enum ending in Max.
 */
using System;

namespace Tip {
    public enum Battle { Wave, Daily, Siege, Item, Multi, Single, Error, Max};

    public enum LODTab { Easy, Normal, Hard, VeryHard, Max};
}
