/*
 * Sets up a mahjong-style tile layout. Each tile takes its stack height from tileStack, and stacks
 * taller than one spawn a child sprite per layer, offset diagonally. Tiles judged free are tinted
 * light blue, on the top child sprite for stacks and on the tile itself otherwise. A tile counts
 * as blocked only when tiles at least as tall overlap it on both its left and its right.
 * IsTileFree tests this by shifting the tile and checking for overlap.
 */
using UnityEngine;

[System.Serializable]
public class MahjongStack
{
    public SpriteRenderer tileRenderer;
    public FPChildSprite[] childSprites;
    public int[] tileType;
}

public class MenuMahjong : MonoBehaviour
{
    /// <summary>
    /// tiles, tileStack and stack are matched by index, so stack and tileStack need at least as
    /// many entries as tiles.
    /// </summary>
    public FPBaseObject[] tiles;
    public int[] tileStack;
    public Sprite[] tileSprites;
    public MahjongStack[] stack;
    public FPChildSprite stackedTile;

    /// <summary>
    /// A 40 by 48 box around a tile's position, used for both sides of each overlap test.
    /// </summary>
    FPHitBox hbTile;

    int[] tileGenPairOrder;

    // Start is called before the first frame update
    void Start()
    {
        hbTile.left = -20;
        hbTile.right = 20;
        hbTile.bottom = -24;
        hbTile.top = 24;
        hbTile.enabled = true;

        for (int i = 0; i < tiles.Length; i++)
        {
            stack[i].tileRenderer = tiles[i].GetComponent<SpriteRenderer>();
            stack[i].tileType = new int[tileStack[i]];

            // Spawn Stacked Tiles
            if (tileStack[i] > 1)
            {
                stack[i].childSprites = new FPChildSprite[tileStack[i]];
                for (int j = 0; j < stack[i].childSprites.Length; j++)
                {
                    stack[i].childSprites[j] = Instantiate(stackedTile);
                    stack[i].childSprites[j].parentObject = tiles[i];
                    // Each layer is shifted 8 further left, 8 up and -8 in z from the one below.
                    stack[i].childSprites[j].xOffset = j * -8;
                    stack[i].childSprites[j].yOffset = j * 8;
                    stack[i].childSprites[j].zOffset = j * -8;
                }
            }

            if (IsTileFree(i)) 
            {
                if (tileStack[i] > 1)
                {
                    // For a stack, only the topmost child sprite is tinted, not the base tile.
                    stack[i].childSprites[stack[i].childSprites.Length - 1].GetComponent<SpriteRenderer>().color = new Color(0.8f, 0.8f, 1, 1);
                }
                else
                {
                    stack[i].tileRenderer.color = new Color(0.8f, 0.8f, 1, 1);
                }
                
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        
    }

    bool IsTileFree(int tileID)
    {
        // The tile is moved 40 left, then 80 right, which is 40 right of where it started, and
        // finally back, so its position is unchanged on return. A neighbour counts only if its
        // stack is at least as tall as this one.
        bool left = false;
        bool right = false;

        // check left side
        tiles[tileID].position.x -= 40;
        for (int i = 0; i < tiles.Length; i++)
        {
            if (i != tileID && (FPCollision.CheckAABB(tiles[tileID], hbTile, tiles[i], hbTile)) && tileStack[i] >= tileStack[tileID])
            {
                left = true;
                break;
            }
        }

        // check right side
        tiles[tileID].position.x += 80;
        for (int i = 0; i < tiles.Length; i++)
        {
            if (i != tileID && (FPCollision.CheckAABB(tiles[tileID], hbTile, tiles[i], hbTile)) && tileStack[i] >= tileStack[tileID])
            {
                right = true;
                break;
            }
        }

        tiles[tileID].position.x -= 40;
        
        // A tile is free unless both sides are blocked.
        if (left && right) { return false; }

        return true;
    }
}
