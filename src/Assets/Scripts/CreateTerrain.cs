using UnityEngine;

/// <summary>
/// Generates the battlefield's height field: a coarse control layer plus two finer noise layers, each a grid of
/// random heights (as many cells per side as its density) smoothly interpolated. The same densities give the
/// same terrain, so a resumed game rebuilds the saved one.
/// </summary>
public class CreateTerrain : MonoBehaviour
{
    public Terrain terrain;
    public PlaceTrees placeTrees;

    public int controlDensity = 18;
    public int noiseDensity1 = 6;
    public int noiseDensity2 = 10;

    [Range(0f, 1f)] public float controlWeight = 0.6f;
    [Range(0f, 1f)] public float noiseWeight1 = 0.25f;
    [Range(0f, 1f)] public float noiseWeight2 = 0.15f;
    public int resolution = 65;

    public float[,] heights { get; private set; }
    private string generatedFor;

    public void Generate(bool rebuild)
    {
        string key = controlDensity + "/" + noiseDensity1 + "/" + noiseDensity2;
        if (!rebuild && heights != null && generatedFor == key)
            return;

        heights = new float[resolution, resolution];
        AddLayer(controlDensity, controlWeight, 1);
        AddLayer(noiseDensity1, noiseWeight1, 2);
        AddLayer(noiseDensity2, noiseWeight2, 3);
        generatedFor = key;

        if (terrain != null)
        {
            terrain.terrainData.heightmapResolution = resolution;
            terrain.terrainData.SetHeights(0, 0, heights);
        }
    }

    private void AddLayer(int density, float weight, int layer)
    {
        int cells = Mathf.Max(1, density);
        System.Random rnd = new System.Random(((controlDensity * 31 + noiseDensity1) * 31 + noiseDensity2) * 7 + layer);
        float[,] grid = new float[cells + 1, cells + 1];
        for (int y = 0; y <= cells; y++)
            for (int x = 0; x <= cells; x++)
                grid[y, x] = (float)rnd.NextDouble();

        for (int y = 0; y < resolution; y++)
        {
            for (int x = 0; x < resolution; x++)
            {
                float gx = x * cells / (float)(resolution - 1), gy = y * cells / (float)(resolution - 1);
                int x0 = Mathf.Min((int)gx, cells - 1), y0 = Mathf.Min((int)gy, cells - 1);
                float tx = Smooth(gx - x0), ty = Smooth(gy - y0);
                float top = Mathf.Lerp(grid[y0, x0], grid[y0, x0 + 1], tx);
                float bottom = Mathf.Lerp(grid[y0 + 1, x0], grid[y0 + 1, x0 + 1], tx);
                heights[y, x] += weight * Mathf.Lerp(top, bottom, ty);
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
