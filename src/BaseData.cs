/*
 * Base data record; ID and data type fall back to unknown and None.
 */
using UnityEngine;

public class BaseData {
    public virtual uint ID {
        get {
            return DatabaseHelper.UNKNOWN_ID;
        }
    }

    public virtual EDataType dataType {
        get {
            return EDataType.None;
        }
    }
}
