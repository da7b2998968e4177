using System.Collections.Generic;

namespace Dama
{
    /// <summary>
    /// Alpha-beta search for the computer. PLAYER_2 is the max side, as in Board.isGameOver; the
    /// depth follows Settings.level. Every move is performed and undone on the board it was given,
    /// so the board is left as it was.
    /// </summary>
    public class AlfaBeta
    {
        private Board board;
        private int depth;

        public AlfaBeta(Board board)
        {
            this.board = board;
            if (Settings.level == Settings.Level.BEGINNER)
            {
                depth = 1;
            }
            else if (Settings.level == Settings.Level.INTERMEDIATE)
            {
                depth = 3;
            }
            else
            {
                depth = 5;
            }
        }

        /// <summary>
        /// The best move for the max side (PLAYER_2) when isMax, else for PLAYER_1; null when the
        /// side has no move.
        /// </summary>
        public Move getMove(bool isMax)
        {
            Board.Turn turn = isMax ? Board.Turn.PLAYER_2 : Board.Turn.PLAYER_1;
            List<Move> moves = board.getLegalMoves(turn);
            if (moves == null)
            {
                return null;
            }
            Move best = null;
            int bestValue = isMax ? int.MinValue : int.MaxValue;
            foreach (Move move in moves)
            {
                int value = play(move, turn, depth - 1, int.MinValue, int.MaxValue);
                if (best == null || (isMax ? value > bestValue : value < bestValue))
                {
                    best = move;
                    bestValue = value;
                }
            }
            return best;
        }

        /// <summary>
        /// Value of a move: it is performed, a capture that can go on is continued by the same side,
        /// otherwise the other side answers; then it is undone.
        /// </summary>
        private int play(Move move, Board.Turn turn, int depthLeft, int alpha, int beta)
        {
            move.perform(board.pieces);
            List<Move> next = move.isJump ? board.getLegalJumpsFrom(turn, move) : null;
            int value;
            if (next != null)
            {
                value = search(next, turn, depthLeft, alpha, beta);
            }
            else
            {
                Board.Turn other = turn == Board.Turn.PLAYER_1 ? Board.Turn.PLAYER_2 : Board.Turn.PLAYER_1;
                List<Move> replies = depthLeft > 0 ? board.getLegalMoves(other) : null;
                if (depthLeft > 0 && replies == null)
                {
                    // The side to move has none left: a loss for it, sooner is surer.
                    value = other == Board.Turn.PLAYER_2 ? -1000 - depthLeft : 1000 + depthLeft;
                }
                else
                {
                    value = replies == null ? evaluate() : search(replies, other, depthLeft - 1, alpha, beta);
                }
            }
            move.undo(board.pieces);
            return value;
        }

        private int search(List<Move> moves, Board.Turn turn, int depthLeft, int alpha, int beta)
        {
            bool isMax = turn == Board.Turn.PLAYER_2;
            int best = isMax ? int.MinValue : int.MaxValue;
            foreach (Move move in moves)
            {
                int value = play(move, turn, depthLeft, alpha, beta);
                if (isMax)
                {
                    best = System.Math.Max(best, value);
                    alpha = System.Math.Max(alpha, value);
                }
                else
                {
                    best = System.Math.Min(best, value);
                    beta = System.Math.Min(beta, value);
                }
                if (beta <= alpha)
                {
                    break;
                }
            }
            return best;
        }

        /// <summary>
        /// Material from PLAYER_2's side: a man is worth 1 and a king 3, ten times over.
        /// </summary>
        private int evaluate()
        {
            return 10 * (board.getTotalPiece(PieceType.PLAYER_2_NORMAL) - board.getTotalPiece(PieceType.PLAYER_1_NORMAL))
                + 30 * (board.getTotalPiece(PieceType.PLAYER_2_KING) - board.getTotalPiece(PieceType.PLAYER_1_KING));
        }
    }
}
