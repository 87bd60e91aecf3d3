using UnityEngine;
using System.Linq;


/// <summary>
/// This component updates the minimap to match the player viewing radius
/// </summary>
public class Minimap : MonoBehaviour
{

    // The minimap is accumulative (custom alpha blending in the shader)
    Texture2D Mask;

    Point LastCell;

    Transform Player;

    void Start()
    {
        Player = GameObject.FindWithTag(Tags.Player).transform;
        LastCell = new Point(0, 0);

        Mask = (Texture2D)renderer.sharedMaterial.GetTexture("_LevelMap");
        
        ResetMask();
    }

    void FixedUpdate()
    {
        // Only update the mask if the cell position changes
        Point cellPos = Map.Get().WorldToCell(Player.position);
        // Starts at (0,0), so the mask is first updated as soon as the player is in any other
        // cell.
        if(cellPos != LastCell)
        {
            UpdateMask(cellPos);
            LastCell = cellPos;
        }

        UpdateMarker();
    }

    /// <summary>
    /// Sets every pixel's alpha and keeps its colour; the default hides the whole map.
    /// </summary>
    public void ResetMask(float fVisibility = 0.0f)
    {
        for(int i = 0; i < Mask.height; i++)
        {
            for(int j = 0; j < Mask.width; j++)
            {
                Color c = Mask.GetPixel(j, i);
                c.a = fVisibility;
                Mask.SetPixel(j, i, c);
            }
        }

        Mask.Apply();
    }

    void UpdateMask(Point cellPos)
    {
        Vector3 vCenter = Map.Get().CellToWorld(cellPos);

        // Reveals a 21x21 area around the cell, skipping the border rows and columns.
        for (int y = cellPos.Y - 10; y <= cellPos.Y + 10; y++)
        {
            if (y <= 0 || y >= Map.Get().Height - 1)
                continue;

            for (int x = cellPos.X - 10; x <= cellPos.X + 10; x++)
            {
                if (x <= 0 || x >= Map.Get().Width - 1)
                    continue;

                // Texture rows run bottom-up while map rows run top-down, hence the flip.
                Point uvPos = new Point(x, Mask.height - 1 - y);
                Color maskPixel = Mask.GetPixel(uvPos.X, uvPos.Y);

                // The Y is reversed here because worldtocell and celltoworld are reversed :S
                float fDist = (Map.Get().CellToWorld(x, y) - vCenter).magnitude;
                // Alpha only ever grows: nearby cells fade in up to 0.4, and discovered cells up
                // to full, reaching zero at distance 10.
                maskPixel.a = Mathf.Max(maskPixel.a, Mathf.Lerp(0.4f, 0.0f, fDist / 10.0f));

                Cell cell = Map.Get().At(x, y);
                if (cell.Probe && cell.Probe.Discovered)
                {
                    maskPixel.a = Mathf.Max(maskPixel.a, Mathf.Lerp(1.0f, 0.0f, fDist / 10.0f));
                }

                Mask.SetPixel(uvPos.X, uvPos.Y, maskPixel);
            }
        }

        Mask.Apply();
    }

    void UpdateMarker()
    {
        Point cellPos = Map.Get().WorldToCell(Player.position);

        float fScale = renderer.sharedMaterial.GetTextureScale("_Marker").x / 64.0f;
        float fX = (-cellPos.X * fScale) + 0.5f * fScale;
        // 63 assumes the 64x64 map from GenerateGB.
        float fY = (-(63 - cellPos.Y) * fScale) + 0.5f * fScale;

        renderer.sharedMaterial.SetTextureOffset("_Marker", new Vector2(fX, fY));
    }
}
