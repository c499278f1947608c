using UnityEngine;

/// <summary>
/// Generates the battlefield's height field: three layers (control, noise 1, noise 2), each a grid of random heights
/// with as many cells per side as its density, smoothly interpolated and averaged. The same densities give the same
/// terrain, so a resumed game rebuilds the saved one.
/// </summary>
public class CreateTerrain : MonoBehaviour
{
    private const int Resolution = 65;

    public Terrain terrain;
    public PlaceTrees placeTrees;

    public int controlDensity = 18;
    public int noiseDensity1 = 6;
    public int noiseDensity2 = 10;

    /// <summary>Builds the height field from the densities (the game always asks for a rebuild).</summary>
    public void Generate(bool rebuild)
    {
        float[,] heights = new float[Resolution, Resolution];
        AddLayer(heights, controlDensity, 1);
        AddLayer(heights, noiseDensity1, 2);
        AddLayer(heights, noiseDensity2, 3);

        if (terrain != null)
        {
            terrain.terrainData.heightmapResolution = Resolution;
            terrain.terrainData.SetHeights(0, 0, heights);
        }
    }

    private void AddLayer(float[,] heights, int density, int layer)
    {
        int cells = Mathf.Max(1, density);
        System.Random rnd = new System.Random(((controlDensity * 31 + noiseDensity1) * 31 + noiseDensity2) * 7 + layer);
        float[,] grid = new float[cells + 1, cells + 1];
        for (int y = 0; y <= cells; y++)
            for (int x = 0; x <= cells; x++)
                grid[y, x] = (float)rnd.NextDouble();

        for (int y = 0; y < Resolution; y++)
        {
            for (int x = 0; x < Resolution; x++)
            {
                float gx = x * cells / (float)(Resolution - 1), gy = y * cells / (float)(Resolution - 1);
                int x0 = Mathf.Min((int)gx, cells - 1), y0 = Mathf.Min((int)gy, cells - 1);
                float tx = Smooth(gx - x0), ty = Smooth(gy - y0);
                float top = Mathf.Lerp(grid[y0, x0], grid[y0, x0 + 1], tx);
                float bottom = Mathf.Lerp(grid[y0 + 1, x0], grid[y0 + 1, x0 + 1], tx);
                heights[y, x] += Mathf.Lerp(top, bottom, ty) / 3f;
            }
        }
    }

    private static float Smooth(float t)
    {
        return t * t * (3f - 2f * t);
    }
}

/// <summary>Scatters the tree objects under it over an area of the given size (GameController sizes it to the terrain).</summary>
public class PlaceTrees : MonoBehaviour
{
    public Vector2 size;

    public void Repaint()
    {
        foreach (Transform tree in transform)
            tree.localPosition = new Vector3(Random.Range(0f, size.x), 0f, Random.Range(0f, size.y));
    }
}
