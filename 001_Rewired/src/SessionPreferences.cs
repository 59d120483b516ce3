/*
 * Carries three open/closed flags for the bottom ship panels and stores them as three booleans,
 * which the reader constructor reads back in the same order Save writes them.
 */
using System.IO;

public class SessionPreferences
{
    public bool bottomShipMenuOpen;
    public bool bottomShipStorageOpen;
    public bool bottomShipCrewOpen;

    public SessionPreferences()
    {

    }

    public SessionPreferences(BinaryReader reader, int loadedSaveVer)
    {
        bottomShipMenuOpen = reader.ReadBoolean();
        bottomShipStorageOpen = reader.ReadBoolean();
        bottomShipCrewOpen = reader.ReadBoolean();
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(bottomShipMenuOpen);
        writer.Write(bottomShipStorageOpen);
        writer.Write(bottomShipCrewOpen);
    }
}
