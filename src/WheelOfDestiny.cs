/*
 * Holds one lazily created instance with the wheel's progress (current out of max) and the rank
 * figures from the server. Setting Current marks the data as received, which the UI checks before
 * it shows the wheel.
 */
using System.Collections;

public class WheelOfDestiny
{
    bool mReceived = false;

    public int rank
    {
        set;
        get;
    }

    public int totalUser
    {
        set;
        get;
    }

    public int buyCharacterCount
    {
        set;
        get;
    }

    int max;
    public int Max
    {
        get { return max; }
        set { max = value; }
    }

    int current;
    public int Current
    {
        get { return current; }
        set
        {
            current = value;
            if (!mReceived)
                mReceived = true;
        }
    }

    public bool isReceived
    {
        get { return mReceived; }
    }


    public float ratio
    {
        // Returns 0 when max is zero or negative, which avoids a division by zero; 30 of 120 gives
        // 0.25.
        get { return instance.max <= 0 ? 0 : (float)instance.current / (float)instance.max; }
    }

    static WheelOfDestiny _instance = null;
    WheelOfDestiny() { }

    public static WheelOfDestiny instance
    {
        get
        {
            if (_instance == null)
                _instance = new WheelOfDestiny();

            return _instance;
        }
    }

    public void SetRank(Hashtable data)
    {
        // Each value must be boxed as a long, because unboxing straight to int would fail.
        totalUser = (int)(long)data["totalUser"];
        buyCharacterCount = (int)(long)data["buyCharacterCount"];
        rank = (int)(long)data["rank"];
    }

}
