namespace Dama
{
    /// <summary>
    /// What stands on a square. EMPTY_SQUARE comes first, so a new array reads as empty; NULL is a
    /// square off the board or of the unplayable colour. EMPTY is the name Jogo reads for an empty
    /// square.
    /// </summary>
    public enum PieceType
    {
        EMPTY_SQUARE,
        NULL,
        PLAYER_1_NORMAL,
        PLAYER_1_KING,
        PLAYER_2_NORMAL,
        PLAYER_2_KING,
        EMPTY = EMPTY_SQUARE
    }
}
