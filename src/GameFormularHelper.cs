/*
 * Maps a pair of elements to a relativity using a four-element cycle: Fire is Good against Earth,
 * Earth against Wind, Wind against Water, and Water against Fire. Each reversed pair is Bad; for
 * example, Fire against Water is Bad.
 */
using UnityEngine;

public class GameFormularHelper {
    public static ERelativity GetRelativity(EElement element1, EElement element2) {
        switch (element1) {
            case EElement.Fire:
                switch (element2) {
                    case EElement.Earth:
                        return ERelativity.Good;
                    case EElement.Water:
                        return ERelativity.Bad;
                } // switch (element)
                break;
            case EElement.Water:
                switch (element2) {
                    case EElement.Fire:
                        return ERelativity.Good;
                    case EElement.Wind:
                        return ERelativity.Bad;
                } // switch (element)
                break;
            case EElement.Wind:
                switch (element2) {
                    case EElement.Water:
                        return ERelativity.Good;
                    case EElement.Earth:
                        return ERelativity.Bad;
                } // switch (element)
                break;
            case EElement.Earth:
                switch (element2) {
                    case EElement.Wind:
                        return ERelativity.Good;
                    case EElement.Fire:
                        return ERelativity.Bad;
                } // switch (element)
                break;
        } // switch (element)
        // Reached for same-element pairs, for Fire against Wind and Water against Earth, and for
        // any element outside the four; all of these give Normal.
        return ERelativity.Normal;
    }
}
