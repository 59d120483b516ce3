/*
 * Keeps one Resource per RESOURCE_TYPE entry, indexed by the enum value. Each change is broadcast
 * on the resources observer channel with the type, the change and the new total. Saving writes the
 * resources in enum order, and loading reads them back in that order. Loading also skips types
 * that old saves lack and repairs out-of-range values.
 */
using System.IO;

public class ResourceHolder
{
    Resource[] gameResources;

    public const string RESOURCE_CHANNEL = "resources";
    public const string RESOURCE_MESSAGE_KEY = "resource";

    public const int RES_TYPE_KEY = 0;
    public const int RES_CHANGE_VALUE_KEY = 1;
    public const int RES_NEW_TOTAL_VALUE_KEY = 2;

    public enum RESOURCE_TYPE
    {
        GOLD = 0,
        GUILD_TICKET,
        /// <summary>
        /// Count sentinel rather than a resource; it sizes the array, so new types must go before
        /// it.
        /// </summary>
        AMOUNT,
    };

    void Reset()
    {
        gameResources = new Resource[(int)RESOURCE_TYPE.AMOUNT];
        for(int i = 0; i < gameResources.Length; i++)
        {
            gameResources[i] = new Resource();
        }
    }

    public ResourceHolder()
    {
        Reset();
    }

    public void ChangeMoneyBy(int amount)
    {
        ChangeResourceBy(RESOURCE_TYPE.GOLD, amount);
    }

    public bool HasMoney(double amount)
    {
        return gameResources[(int)RESOURCE_TYPE.GOLD].GetVal() >= amount;
    }

    public void ChangeResourceBy(ResourceHolder.RESOURCE_TYPE resource, int amount)
    {
        gameResources[(int)resource].increase(amount);

        ObserverEngine.ObserverMessage msg = new ObserverEngine.ObserverMessage(RESOURCE_MESSAGE_KEY);
        msg.data[RES_TYPE_KEY] = resource;
        msg.data[RES_CHANGE_VALUE_KEY] = amount;
        // The reported total is the capped value truncated to int, stored under the RES_*_KEY
        // slots that listeners read.
        msg.data[RES_NEW_TOTAL_VALUE_KEY] = (int)gameResources[(int)resource].GetVal();
        ObserverEngine.instance.SendGameMessage(RESOURCE_CHANNEL, msg);
    }

    public int GetValue(RESOURCE_TYPE resource)
    {
        return (int)gameResources[(int)resource].GetVal();
    }

    public void Save(BinaryWriter writer)
    {
        for(int i = 0; i < gameResources.Length; i++)
        {
            gameResources[i].Save(writer);
        }
    }

    public void Load(BinaryReader reader, int saveVer)
    {
        for(int i = 0; i < gameResources.Length; i++)
        {
            // Saves at version 5 or older hold only gold, so later types start at zero and read
            // nothing from the stream.
            if (i >= (int)RESOURCE_TYPE.GUILD_TICKET && saveVer <= 5)
            {
                gameResources[i] = new Resource();
                continue;
            }
            gameResources[i].Load(reader, saveVer);
            // A loaded value below -100000 or at least int.MaxValue is replaced by exactly 100000.
            if (gameResources[i].GetVal() < -100000 || gameResources[i].GetVal() >= int.MaxValue)
            {
                gameResources[i].reset();
                gameResources[i].increase(100000);
            }
        }
    }
}
