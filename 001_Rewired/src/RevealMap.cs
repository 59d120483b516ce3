using System.IO;

/// <summary>
/// Saved fog-of-war grid of the world map, one cell per map tile; a cell stays revealed once seen.
/// </summary>
public class RevealMap
{
    public int width;
    public int height;
    private bool[] revealed;

    public RevealMap(int w, int h)
    {
        width = w;
        height = h;
        revealed = new bool[w * h];
    }

    public bool IsRevealed(int x, int y)
    {
        return x >= 0 && y >= 0 && x < width && y < height && revealed[x * height + y];
    }

    /// <summary>
    /// Reveals every cell within radius (a circle in cells) of (x, y); returns whether any cell
    /// was newly revealed.
    /// </summary>
    public bool Reveal(int x, int y, int radius)
    {
        bool changed = false;
        for (int i = x - radius; i <= x + radius; i++)
        {
            for (int j = y - radius; j <= y + radius; j++)
            {
                if (i >= 0 && j >= 0 && i < width && j < height && (i - x) * (i - x) + (j - y) * (j - y) <= radius * radius && !revealed[i * height + j])
                {
                    revealed[i * height + j] = true;
                    changed = true;
                }
            }
        }
        return changed;
    }

    public void Load(BinaryReader reader, int saveVer)
    {
        width = reader.ReadInt32();
        height = reader.ReadInt32();
        revealed = new bool[width * height];
        for (int i = 0; i < revealed.Length; i++)
        {
            revealed[i] = reader.ReadBoolean();
        }
    }

    public void Save(BinaryWriter writer)
    {
        writer.Write(width);
        writer.Write(height);
        for (int i = 0; i < revealed.Length; i++)
        {
            writer.Write(revealed[i]);
        }
    }
}
