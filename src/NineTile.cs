using UnityEngine;

public class NineTile : MonoBehaviour
{
    /** The nine pieces, row by row from the top left: corners, edges and centre. */
    public Sprite[] sprites;

    /** Shows the piece for the sides that have ground beside them.
     *
     * @param left, up, right, down Whether ground neighbours that side.
     */
    public void Set(bool left, bool up, bool right, bool down)
    {
        // A missing left neighbour wins, so a lone tile gets column 0.
        int column = !left ? 0 : !right ? 2 : 1;
        int row = !up ? 0 : !down ? 2 : 1;
        // Ground above and to the left only gives row 2, column 2: piece 8, bottom-right.
        GetComponent<SpriteRenderer>().sprite = sprites[row * 3 + column];
    }
}
