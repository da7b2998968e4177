using System;
using System.Collections.Generic;
using System.Linq;

namespace Dama
{
    /// <summary>
    /// Base rules engine. pieces is indexed [row][col]; in the setup shown, player 1 starts in
    /// columns 0 to 2 and player 2 in columns 5 to 7, so the column index is the forward axis. Men
    /// advance by increasing column for player 1 and decreasing column for player 2.
    /// </summary>
    public abstract class Board
    {
        /// <summary>
        /// The Board's pieces.
        /// </summary>
        protected internal PieceType[][] pieces;

        /// <summary>
        /// The Board field, 8x8.
        /// </summary>
        protected internal int COLS = 8, ROWS = 8;

        /// <summary>
        /// The size of a square on the Board in pixel.
        /// </summary>
        protected internal float SQUARE_SIZE = 52.5f;

        /// <summary>
        /// The size of the Board in pixel.
        /// </summary>
        protected internal float BOARD_SIZE = 420f;

        /// <summary>
        /// The x margin in pixel.
        /// </summary>
        protected internal float MARGIN_X = 58.25f;

        /// <summary>
        /// The y margin in pixel.
        /// </summary>
        protected internal float MARGIN_Y = 218.25f;

        /// <summary>
        /// Check if board's game over.
        /// </summary>
        protected internal bool gameOver;

        /// <summary>
        /// Start row index of the current move.
        /// </summary>
        protected internal int startedRow = -1;

        /// <summary>
        /// Start column index of the current move.
        /// </summary>
        protected internal int startedCol = -1;

        /// <summary>
        /// Target row index of the current move.
        /// </summary>
        protected internal int targetedRow = -1;

        /// <summary>
        /// Target column index of the current move.
        /// </summary>
        protected internal int targetedCol = -1;

        /// <summary>
        /// Check whether there's a piece (in current turn) selected or not.
        /// </summary>
        protected internal bool hasPieceSelected;

        /// <summary>
        /// Selected piece's row index.
        /// </summary>
        protected internal int selectedRow = -1;

        /// <summary>
        /// Select piece's column index.
        /// </summary>
        protected internal int selectedCol = -1;

        /// <summary>
        /// Stores all legal moves from the selected piece.
        /// </summary>
        protected internal Move[] legalMoves = null;

        /// <summary>
        /// Current move.
        /// </summary>
        protected internal Move currentMove;

        /// <summary>
        /// Current undo move.
        /// </summary>
        protected internal Move currentUndoMove;

        /// <summary>
        /// Is undo again.
        /// </summary>
        protected internal bool isUndoAgain;

        /// <summary>
        /// Stores all the moves being performed in this game.
        /// </summary>
        protected internal List<Move> moveHistory = new List<Move>();

        // ---------------------------------------------------------------------

        /// <summary>
        /// Whose turn is in the game.
        /// </summary>
        public enum Turn
        {
            PLAYER_1,
            PLAYER_2
        };

        /// <summary>
        /// Game state.
        /// </summary>
        public enum GameState
        {
            Ready,
            Waiting,
            Running,
            Thinking,
            Paused,
            GameOver
        }

        /// <summary>
        /// Action to be performed on the Board.
        /// </summary>
        public enum Action
        {
            MOVE,
            UNDO,
            SEIZED,
            NULL
        }

        // ---------------------------------------------------------------------

        /// <summary>
        /// Creates the Board's pieces.
        /// </summary>
        public abstract void createBoard();

        /// <summary>
        /// Checks if a move is valid or not.
        /// </summary>
        /// <returns><c>true</c>, if valid was ised, <c>false</c> otherwise.</returns>
        /// <param name="row">Row.</param>
        /// <param name="col">Col.</param>
        internal virtual bool isValidMove(int row, int col)
        {
            // legalMoves holds whatever the last getLegalMoves, getGreedyLegalJumps or
            // getLegalJumpsFrom call stored. It can therefore reflect a different player or a
            // search position if one of those ran after the selection.
            if (legalMoves != null)
            {
                for (int i = 0; i < legalMoves.Length; i++)
                {
                    // A match needs both ends of the move. The start is the selected square, so
                    // the same target square reached from a different piece is rejected.
                    if ((legalMoves[i].fromRow == selectedRow) && (legalMoves[i].fromCol == selectedCol) && (legalMoves[i].toRow == row) && (legalMoves[i].toCol == col))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Checks if a move if valid or not and makes the move if it is valid.
        /// </summary>
        /// <returns><c>true</c>, if move was checked, <c>false</c> otherwise.</returns>
        /// <param name="row">Row.</param>
        /// <param name="col">Col.</param>
        internal virtual bool checkMove(int row, int col)
        {
            if (legalMoves != null)
            {
                for (int i = 0; i < legalMoves.Length; i++)
                {
                    if ((legalMoves[i].fromRow == selectedRow) && (legalMoves[i].fromCol == selectedCol) && (legalMoves[i].toRow == row) && (legalMoves[i].toCol == col))
                    {
                        // The first match wins. Several long-jump entries can share the same from
                        // and to squares, and only the first one found in the array is played.
                        makeMove(legalMoves[i], false);
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Makes a move.
        /// </summary>
        /// <param name="move">Move.</param>
        /// <param name="isUndo">If set to <c>true</c> is undo.</param>
        internal virtual void makeMove(Move move, bool isUndo)
        {
            // This is set for undo as well, so selectPiece afterwards starts from this move's
            // toRow and toCol even when the move was taken back.
            currentMove = move;

            if (!isUndo)
            {
                // Only forward moves are recorded. Undo removes the entry itself before calling
                // here with isUndo set, so the history stays in step with the board.
                moveHistory.Add(move);
                move.perform(pieces);
            }
            else
            {
                move.undo(pieces);
            }

            // Selection is cleared after every move or undo, so the caller must select again
            // before a further checkMove.
            hasPieceSelected = false;
        }

        /// <summary>
        /// Tries to undo a move.
        /// </summary>
        /// <returns><c>true</c>, if undo was able to undo one move, <c>false</c> otherwise.</returns>
        internal virtual bool undo(Board.Turn turn)
        {
            isUndoAgain = false;

            // With an empty history nothing changes and false is returned, but isUndoAgain has
            // already been reset to false.
            int i = moveHistory.Count;

            if (i > 0)
            {
                Move m = moveHistory[i - 1];
                moveHistory.RemoveAt(i - 1);

                // Setting isUndo marks the move that was stored in the history.
                m.isUndo = true;

                if (m.isJump)
                {
                    i = moveHistory.Count;
                    if (i > 0)
                    {
                        Move temp = moveHistory[i - 1];
                        // If the previous entry is also a jump with the same eatenPiece value,
                        // isUndoAgain is set. The caller can use it to keep undoing the remaining
                        // steps of a chain.
                        if ((temp.isJump) && (temp.eatenPiece == m.eatenPiece))
                        {
                            isUndoAgain = true;
                        }
                    }
                }

                // Undo applies move.undo to the live pieces array. It must run after the history
                // entry is removed so the two stay consistent.
                makeMove(m, true);

                currentUndoMove = m;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets the piece type at a position.
        /// </summary>
        /// <returns>The at.</returns>
        /// <param name="row">Row.</param>
        /// <param name="col">Col.</param>
        internal virtual PieceType pieceAt(int row, int col)
        {
            // Off-board coordinates return NULL rather than throwing, so callers can probe
            // neighbouring squares freely.
            if ((row < 0) || (row > ROWS - 1) || (col < 0) || (col > COLS - 1))
            {
                return PieceType.NULL;
            }

            // Only one square colour is playable. Without flip it is squares with row and col of
            // equal parity; with flip it is squares of unequal parity, which matches the two
            // layouts in createBoard. The other colour always reads as NULL, whatever the array
            // holds.
            if (!Settings.isFlipBoard)
            {
                if ((row % 2) != (col % 2))
                {
                    return PieceType.NULL;
                }
            } 
            else
            {
                if ((row % 2) == (col % 2))
                {
                    return PieceType.NULL;
                }
            }
            
            return pieces[row][col];
        }

        /// <summary>
        /// Selects a piece.
        /// </summary>
        /// <param name="row">Row.</param>
        /// <param name="col">Col.</param>
        internal virtual void selectPiece(int row, int col)
        {
            // While a move is in progress (currentMove set), the selection is forced to that
            // move's landing square, so a multi-jump continues with the same piece. Only a null
            // currentMove lets the caller choose the square.
            if (currentMove == null)
            {
                selectedRow = row;
                selectedCol = col;
            } 
            else 
            {
                selectedRow = currentMove.toRow;
                selectedCol = currentMove.toCol;
            }

            hasPieceSelected = true;
        }

        /// <summary>
        /// Checks if the game is over.
        /// </summary>
        /// <returns><c>true</c>, if game over was ised, <c>false</c> otherwise.</returns>
        /// <param name="isMax">If set to <c>true</c> is max.</param>
        internal virtual bool isGameOver(bool isMax)
        {
            // isMax checks player 2 and false checks player 1, meaning the side that would move
            // next.
            Turn t;
            if (isMax)
            {
                t = Board.Turn.PLAYER_2;
            }
            else
            {
                t = Board.Turn.PLAYER_1;
            }

            // This call overwrites the legalMoves field as a side effect, which also changes what
            // isValidMove and checkMove accept.
            List<Move> legalMoves = getLegalMoves(t);

            // getLegalMoves returns null, never an empty list, when there is nothing to play. A
            // side with no pieces or no moves therefore counts as game over.
            if (legalMoves == null)
            {
                gameOver = true;
            }
            else
            {
                gameOver = false;
            }

            return gameOver;
        }

        /// <summary>
        /// Copies the board's pieces.
        /// </summary>
        /// <returns>The board.</returns>
        internal virtual PieceType[][] copyBoard()
        {
			// The outer loop runs over COLS and indexes the first dimension, which is rows. This
			// only works because ROWS equals COLS.
			PieceType[][] boardCopy = RectangularArrays.ReturnRectangularPieceTypeArray(ROWS, COLS);
            for (sbyte i = 0; i < COLS; i++)
            {
                for (sbyte j = 0; j < ROWS; j++)
                {
                    boardCopy[i][j] = pieces[i][j];
                }
            }

            return boardCopy;
        }

        /// <summary>
        /// Copies the board.
        /// </summary>
        /// <returns>The board copy</returns>
        /// <param name="board">Board.</param>
        internal virtual Board copyBoard(Board board)
        {
            Board boardCopy;
            // Every branch builds a BoardEight, whose constructor resets history and selection.
            // Only the piece array is carried over, and the board passed as the argument is never
            // read.
            if (Settings.boardSize == Settings.BoardSize.EIGHT)
            {
                boardCopy = new BoardEight();
            } 
            else if (Settings.boardSize == Settings.BoardSize.TEN)
            {                
				boardCopy = new BoardEight();
            }
            else 
            {				
				boardCopy = new BoardEight();
            }

			// This is a fresh array, so searching on the copy never changes this board's pieces.
			// Move objects shared from elsewhere are not copied.
			PieceType[][] pieceCopy = RectangularArrays.ReturnRectangularPieceTypeArray(ROWS, COLS);
            for (sbyte i = 0; i < COLS; i++)
            {
                for (sbyte j = 0; j < ROWS; j++)
                {
                    pieceCopy[i][j] = pieces[i][j];
                }
            }

			boardCopy.pieces = pieceCopy;

            return boardCopy;
        }

        // Board pieces - move

        /// <summary>
        /// Computes the row given the x position in pixel.
        /// </summary>
        /// <returns>The row.</returns>
        /// <param name="x">The x coordinate.</param>
        internal virtual int getRow(double x)
        {
            // The row comes from x and the column from y, matching getX and getY. Margins are not
            // subtracted, so x must already be relative to the board. For example, x = 100 gives
            // floor(100 / 420 * 8) = floor(1.90) = 1.
            return (int)Math.Floor((x / BOARD_SIZE) * ROWS);
        }

        /// <summary>
        /// Computes the col given the y position in pixel.
        /// </summary>
        /// <returns>The col.</returns>
        /// <param name="y">The y coordinate.</param>
        internal virtual int getCol(double y)
        {
            return (int)Math.Floor((y / BOARD_SIZE) * COLS);
        }
        
        /// <summary>
        /// Gets the x position of a square given the row index.
        /// </summary>
        /// <returns>The x.</returns>
        /// <param name="row">Row.</param>
        internal virtual float getX(int row)
        {
            // Pixel position of the square's edge: row 2 gives 2 * 52.5 + 58.25 = 163.25. The
            // square size times 8 is BOARD_SIZE (420).
            return (row * SQUARE_SIZE + MARGIN_X);
        }
        
        /// <summary>
        /// Gets the y position of a square given the column index.
        /// </summary>
        /// <returns>The y.</returns>
        /// <param name="col">Col.</param>
        internal virtual float getY(int col)
        {
            return (col * SQUARE_SIZE + MARGIN_Y);
        }

        /// <summary>
        /// Gets the legal moves' of a player.
        /// </summary>
        /// <returns>List of legal moves.</returns>
        /// <param name="turn">Player.</param>
        internal virtual List<Move> getLegalMoves(Turn turn)
        {
            // Determine the int code for each player
            PieceType normalPiece;
            PieceType kingPiece;

            if (turn == Turn.PLAYER_1)
            {
                normalPiece = PieceType.PLAYER_1_NORMAL;
                kingPiece = PieceType.PLAYER_1_KING;
            }
            else
            {
                normalPiece = PieceType.PLAYER_2_NORMAL;
                kingPiece = PieceType.PLAYER_2_KING;
            }

            // Create a list to hold all possible moves
            List<Move> moves = new List<Move>();

            for (int r = 0; r < ROWS; r++)
            {
                for (int c = 0; c < COLS; c++)
                {
                    if (pieces[r][c] == normalPiece || pieces[r][c] == kingPiece)
                    {
                        // Short captures are checked first for every own piece, whether man or
                        // king. The four diagonals are landing two squares away over an adjacent
                        // opponent.
                        if (canJump(turn, r, c, r + 1, c + 1, r + 2, c + 2))
                        {
                            moves.Add(new Move(r, c, r + 2, c + 2, true));
                        }

                        if (canJump(turn, r, c, r - 1, c + 1, r - 2, c + 2))
                        {
                            moves.Add(new Move(r, c, r - 2, c + 2, true));
                        }

                        if (canJump(turn, r, c, r + 1, c - 1, r + 2, c - 2))
                        {
                            moves.Add(new Move(r, c, r + 2, c - 2, true));
                        }

                        if (canJump(turn, r, c, r - 1, c - 1, r - 2, c - 2))
                        {
                            moves.Add(new Move(r, c, r - 2, c - 2, true));
                        }
                    }
                }
            }

            // Long jump
            if (Settings.longMove)
            {
                // Only for King
                for (int r = 0; r < ROWS; r++)
                {
                    for (int c = 0; c < COLS; c++)
                    {
                        // A long-range king capture slides over empty squares to the first
                        // occupied one. If that square holds an opponent, every consecutive empty
                        // square behind it is a landing square; if it holds an own piece, that
                        // direction ends.
                        if (pieces[r][c] == kingPiece)
                        {
                            int rt = r + 1, ct = c + 1;
                            while ((rt < ROWS) && (ct < COLS))
                            {
                                // The post-increment leaves rt and ct one step past the square
                                // just read, so the square read is rt - 1, ct - 1 below. The other
                                // three directions use the matching offsets.
                                if (pieces[rt++][ct++] == PieceType.EMPTY_SQUARE)
                                {
                                    continue;
                                }
                                else
                                {
                                    // Any occupant that is not the mover's own is treated as the
                                    // piece to capture, including any value other than the four
                                    // piece types.
                                    if ((pieces[rt - 1][ct - 1] != normalPiece) && (pieces[rt - 1][ct - 1] != kingPiece))
                                    {
                                        // This starts just past the captured piece, because rt and
                                        // ct have already stepped beyond it.
                                        int rt2 = rt, ct2 = ct;
                                        while ((rt2 < ROWS) && (ct2 < COLS))
                                        {
                                            if (pieces[rt2++][ct2++] == PieceType.EMPTY_SQUARE)
                                            {
                                                // A landing directly behind the victim is also added
                                                // by the short-jump pass above, so the same capture
                                                // can appear twice.
                                                moves.Add(new Move(r, c, rt2 - 1, ct2 - 1, true));
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }

                            rt = r + 1;
                            ct = c - 1;
                            while ((rt < ROWS) && (ct >= 0))
                            {
                                if (pieces[rt++][ct--] == PieceType.EMPTY_SQUARE)
                                {
                                    continue;
                                }
                                else
                                {
                                    if ((pieces[rt - 1][ct + 1] != normalPiece) && (pieces[rt - 1][ct + 1] != kingPiece))
                                    {
                                        int rt2 = rt, ct2 = ct;
                                        while ((rt2 < ROWS) && (ct2 >= 0))
                                        {
                                            if (pieces[rt2++][ct2--] == PieceType.EMPTY_SQUARE)
                                            {
                                                moves.Add(new Move(r, c, rt2 - 1, ct2 + 1, true));
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }

                            rt = r - 1;
                            ct = c - 1;
                            while ((rt >= 0) && (ct >= 0))
                            {
                                if (pieces[rt--][ct--] == PieceType.EMPTY_SQUARE)
                                {
                                    continue;
                                }
                                else
                                {
                                    if ((pieces[rt + 1][ct + 1] != normalPiece) && (pieces[rt + 1][ct + 1] != kingPiece))
                                    {
                                        int rt2 = rt, ct2 = ct;
                                        while ((rt2 >= 0) && (ct2 >= 0))
                                        {
                                            if (pieces[rt2--][ct2--] == PieceType.EMPTY_SQUARE)
                                            {
                                                moves.Add(new Move(r, c, rt2 + 1, ct2 + 1, true));
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }

                            rt = r - 1;
                            ct = c + 1;
                            while ((rt >= 0) && (ct < COLS))
                            {
                                if (pieces[rt--][ct++] == PieceType.EMPTY_SQUARE)
                                {
                                    continue;
                                }
                                else
                                {
                                    if ((pieces[rt + 1][ct - 1] != normalPiece) && (pieces[rt + 1][ct - 1] != kingPiece))
                                    {
                                        int rt2 = rt, ct2 = ct;
                                        while ((rt2 >= 0) && (ct2 < COLS))
                                        {
                                            if (pieces[rt2--][ct2++] == PieceType.EMPTY_SQUARE)
                                            {
                                                moves.Add(new Move(r, c, rt2 + 1, ct2 - 1, true));
                                            }
                                            else
                                            {
                                                break;
                                            }
                                        }
                                    }

                                    break;
                                }
                            }
                        }

                    }
                }
            }

            // Greedy filtering runs before plain moves are considered. bestMoves is empty only
            // when there is no capture, and moves is then kept unchanged.
            if (Settings.greedyJump)
            {
                List<Move> bestMoves = new List<Move>();
                getMostGreedyJump(moves, turn, bestMoves);
                if (bestMoves.Count > 0)
                {
                    moves.Clear();
                    moves = bestMoves;
                }
            }

            // Plain steps are added only when there are no captures or forced capture is off. In
            // the latter case captures and plain steps are mixed in one list.
            if (moves.Count == 0 || !Settings.forceJump)
            {
                for (int r = 0; r < ROWS; r++)
                {
                    for (int c = 0; c < COLS; c++)
                    {
                        if (pieces[r][c] == normalPiece || pieces[r][c] == kingPiece)
                        {
                            // Plain steps use canMove, which always blocks backward men moves no
                            // matter what Settings.backwardMove says; only canJump honours that
                            // setting.
                            if (canMove(turn, r, c, r + 1, c + 1))
                            {
                                moves.Add(new Move(r, c, r + 1, c + 1, false));
                            }

                            if (canMove(turn, r, c, r - 1, c + 1))
                            {
                                moves.Add(new Move(r, c, r - 1, c + 1, false));
                            }

                            if (canMove(turn, r, c, r + 1, c - 1))
                            {
                                moves.Add(new Move(r, c, r + 1, c - 1, false));
                            }

                            if (canMove(turn, r, c, r - 1, c - 1))
                            {
                                moves.Add(new Move(r, c, r - 1, c - 1, false));
                            }
                        }
                    }
                }

                if (Settings.longMove)
                {
                    // Only for King
                    for (int r = 0; r < ROWS; r++)
                    {
                        for (int c = 0; c < COLS; c++)
                        {
                            if (pieces[r][c] == kingPiece)
                            {
                                // A long king move without capture: every empty square along a
                                // diagonal up to the first occupied square. The adjacent square is
                                // also produced by the short-step pass, so duplicates occur.
                                int rt = r + 1, ct = c + 1;
                                while ((rt < ROWS) && (ct < COLS))
                                {
                                    if (pieces[rt++][ct++] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt - 1, ct - 1, false));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                rt = r + 1;
                                ct = c - 1;
                                while ((rt < ROWS) && (ct >= 0))
                                {
                                    if (pieces[rt++][ct--] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt - 1, ct + 1, false));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                rt = r - 1;
                                ct = c - 1;
                                while ((rt >= 0) && (ct >= 0))
                                {
                                    if (pieces[rt--][ct--] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt + 1, ct + 1, false));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                                rt = r - 1;
                                ct = c + 1;
                                while ((rt >= 0) && (ct < COLS))
                                {
                                    if (pieces[rt--][ct++] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt + 1, ct - 1, false));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                        }
                    }
                }  
            }

            // Didn't have any moves, return null
            if (moves.Count == 0)
            {
                // Null rather than an empty list is the "no moves" signal that isGameOver relies
                // on. When null is returned, the legalMoves field is left as it was.
                return null;
            }

            int size = moves.Count;
            // This publishes the result as the selectable moves, replacing the earlier array.
            legalMoves = new Move[size];
            for (int i = 0; i < size; i++)
            {
				legalMoves[i] = moves[i];
            }

            // Return all the possible moves
            return moves;
        }

        /// <summary>
        /// Code for resolving problem for jump rule number 4
        /// </summary>
        /// <param name="tempJumps"></param>
        /// <param name="turn"></param>
        /// <param name="mostJumps"></param>
        internal virtual void getMostGreedyJump(List<Move> tempJumps, Turn turn, List<Move> mostJumps)
        {
			// Each capture is made on the live board, continued by recursion, then undone. The
			// board is restored only if perform and undo are exact inverses.
			int max = int.MinValue;

            for (int i = 0; i < tempJumps.Count; i++)
            {
                Move jump = tempJumps[i];
                jump.perform(pieces);
                // A capture scores the pieces its longest chain takes. mostJumps keeps only the
                // captures with the highest score, all of them when several tie.
                List<Move> moves = getGreedyLegalJumps(turn, jump);
                int depth = moves != null ? getMostGreedyJump(moves, jump, turn, 0) : 1;
                if (depth > max)
                {
                    mostJumps.Clear();
                    max = depth;
                }
                if (depth == max)
                {
                    mostJumps.Add(jump);
                }
                jump.undo(pieces);
            }
        }

        /// <summary>
        /// Code for resolving problem for jump rule number 4 (recursive)
        /// </summary>
        /// <param name="tempJumps"></param>
        /// <param name="root"></param>
        /// <param name="turn"></param>
        /// <param name="d"></param>
        internal virtual int getMostGreedyJump(List<Move> tempJumps, Move root, Turn turn, int d)
        {
			int max = 0;

            for (int i = 0; i < tempJumps.Count; i++)
            {
                Move jump = tempJumps[i];
                jump.perform(pieces);
                List<Move> moves = getGreedyLegalJumps(turn, jump);
                int depth = moves != null ? getMostGreedyJump(moves, root, turn, d + 1) : 1;
                if (depth > max)
                {
                    // Each improving continuation is recorded on the root move through
                    // addJumpMove, so the root collects steps from several branches.
                    root.addJumpMove(jump);
                    max = depth;
                }
                jump.undo(pieces);
            }
            // The pieces taken by the capture that led here plus its longest continuation.
            return max + 1;
        }

        /// <summary>
        /// Code for jump logic for next coming legal moves.
        /// </summary>
        /// <returns>Legal Jumps.</returns>
        /// <param name="turn">Player</param>
        /// <param name="m">desired move.</param>
        internal virtual List<Move> getGreedyLegalJumps(Turn turn, Move m)
        {
            // Determine the int code for each player
            PieceType normalPiece;
            PieceType kingPiece;

            if (turn == Turn.PLAYER_1)
            {
                normalPiece = PieceType.PLAYER_1_NORMAL;
                kingPiece = PieceType.PLAYER_1_KING;
            }
            else
            {
                normalPiece = PieceType.PLAYER_2_NORMAL;
                kingPiece = PieceType.PLAYER_2_KING;
            }

            /*Jump Direction*/
            int direction = 0;
            // Direction numbers: 0 up-left, 1 up-right, 2 down-right, 3 down-left, where down
            // means increasing row. Each long-jump scan below is skipped for one direction value.
            if (m.toRow > m.fromRow)
            {
                if (m.toCol > m.fromCol)
                {
                    direction = 2;   //  Down-Right
                }
                else
                {
                    direction = 3;    // Down-Left
                }
            }
            else
            {
                if (m.toCol < m.fromCol)
                {
                    direction = 0;    // Up-Left
                }
                else
                {
                    direction = 1;   //  Up-Right
                }
            }

            /*Jump Direction*/

            // Create a list to hold all possible moves
            List<Move> moves = new List<Move>();
            // The search starts from the landing square of m, so m must already be performed on
            // pieces when this is called.
            int r = m.toRow;
            int c = m.toCol;
            if (pieces[r][c] == normalPiece || pieces[r][c] == kingPiece)
            {
                if (canJump(turn, r, c, r + 1, c + 1, r + 2, c + 2))
                {
                    moves.Add(new Move(r, c, r + 2, c + 2, true));
                }

                if (canJump(turn, r, c, r - 1, c + 1, r - 2, c + 2))
                {
                    moves.Add(new Move(r, c, r - 2, c + 2, true));
                }

                if (canJump(turn, r, c, r + 1, c - 1, r + 2, c - 2))
                {
                    moves.Add(new Move(r, c, r + 2, c - 2, true));
                }

                if (canJump(turn, r, c, r - 1, c - 1, r - 2, c - 2))
                {
                    moves.Add(new Move(r, c, r - 2, c - 2, true));
                }
            }

            // Long jump
            if (Settings.longMove && pieces[r][c] == kingPiece)
            {
                int rt, ct;
                // Each scan is skipped for one incoming direction. Which diagonal is excluded is
                // fixed by these numbers, not necessarily the way back.
                if (direction != 0)
                {
                    rt = r + 1;
                    ct = c + 1;
                    while ((rt < ROWS) && (ct < COLS))
                    {
                        if (pieces[rt++][ct++] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt - 1][ct - 1] != normalPiece) && (pieces[rt - 1][ct - 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 < ROWS) && (ct2 < COLS))
                                {
                                    if (pieces[rt2++][ct2++] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 - 1, ct2 - 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }

                if (direction != 1)
                {
                    rt = r + 1;
                    ct = c - 1;
                    while ((rt < ROWS) && (ct >= 0))
                    {
                        if (pieces[rt++][ct--] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt - 1][ct + 1] != normalPiece) && (pieces[rt - 1][ct + 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 < ROWS) && (ct2 >= 0))
                                {
                                    if (pieces[rt2++][ct2--] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 - 1, ct2 + 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }

                if (direction != 2)
                {
                    rt = r - 1;
                    ct = c - 1;
                    while ((rt >= 0) && (ct >= 0))
                    {
                        if (pieces[rt--][ct--] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt + 1][ct + 1] != normalPiece) && (pieces[rt + 1][ct + 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 >= 0) && (ct2 >= 0))
                                {
                                    if (pieces[rt2--][ct2--] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 + 1, ct2 + 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }

                if (direction != 3)
                {
                    rt = r - 1;
                    ct = c + 1;
                    while ((rt >= 0) && (ct < COLS))
                    {
                        if (pieces[rt--][ct++] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt + 1][ct - 1] != normalPiece) && (pieces[rt + 1][ct - 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 >= 0) && (ct2 < COLS))
                                {
                                    if (pieces[rt2--][ct2++] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 + 1, ct2 - 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }
            }

            // Didn't have any moves, return null
            if (moves.Count == 0)
            {
                return null;
            }

            int size = moves.Count;
            // This overwrites the legalMoves field during the greedy search, so a caller's
            // selectable moves can change while the search is in progress.
            legalMoves = new Move[size];
            for (int i = 0; i < size; i++)
            {
				legalMoves[i] = moves[i];
            }

            // Return all the possible moves
            return moves;
        }

        /// <summary>
        /// Computes all of the moves available from the spot the select piece is at.
        /// </summary>
        /// <returns>All of the available legal moves.</returns>
        /// <param name="turn">Player.</param>
        /// <param name="m">The move.</param>
        internal virtual List<Move> getLegalJumpsFrom(Turn turn, Move m)
        {
            // Determine the int code for each player
            PieceType normalPiece;
            PieceType kingPiece;

            if (turn == Turn.PLAYER_1)
            {
                normalPiece = PieceType.PLAYER_1_NORMAL;
                kingPiece = PieceType.PLAYER_1_KING;
            }
            else
            {
                normalPiece = PieceType.PLAYER_2_NORMAL;
                kingPiece = PieceType.PLAYER_2_KING;
            }

            /*Jump Direction*/
            int direction = 0;
            if (m.toRow > m.fromRow)
            {
                if (m.toCol > m.fromCol)
                {
                    direction = 2;   //  Down-Right
                }
                else
                {
                    direction = 3;    // Down-Left
                }
            }
            else
            {
                if (m.toCol < m.fromCol)
                {
                    direction = 0;    // Up-Left
                }
                else
                {
                    direction = 1;   //  Up-Right
                }
            } 

            /*Jump Direction*/

            // Create a list to hold all possible moves
            List<Move> moves = new List<Move>();
            // As in getGreedyLegalJumps, m is expected to be already performed so that its landing
            // square holds the moving piece.
            int r = m.toRow;
            int c = m.toCol;
            if (pieces[r][c] == normalPiece || pieces[r][c] == kingPiece)
            {
                if (canJump(turn, r, c, r + 1, c + 1, r + 2, c + 2))
                {
                    moves.Add(new Move(r, c, r + 2, c + 2, true));
                }

                if (canJump(turn, r, c, r - 1, c + 1, r - 2, c + 2))
                {
                    moves.Add(new Move(r, c, r - 2, c + 2, true));
                }

                if (canJump(turn, r, c, r + 1, c - 1, r + 2, c - 2))
                {
                    moves.Add(new Move(r, c, r + 2, c - 2, true));
                }

                if (canJump(turn, r, c, r - 1, c - 1, r - 2, c - 2))
                {
                    moves.Add(new Move(r, c, r - 2, c - 2, true));
                }
            }

            // Long jump
            if (Settings.longMove && pieces[r][c] == kingPiece)
            {
                int rt, ct;
                if (direction != 0)
                {
                    rt = r + 1;
                    ct = c + 1;
                    while ((rt < ROWS) && (ct < COLS))
                    {
                        if (pieces[rt++][ct++] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt - 1][ct - 1] != normalPiece) && (pieces[rt - 1][ct - 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 < ROWS) && (ct2 < COLS))
                                {
                                    if (pieces[rt2++][ct2++] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 - 1, ct2 - 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }

                if (direction != 1)
                {
                    rt = r + 1;
                    ct = c - 1;
                    while ((rt < ROWS) && (ct >= 0))
                    {
                        if (pieces[rt++][ct--] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt - 1][ct + 1] != normalPiece) && (pieces[rt - 1][ct + 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 < ROWS) && (ct2 >= 0))
                                {
                                    if (pieces[rt2++][ct2--] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 - 1, ct2 + 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }

                if (direction != 2)
                {
                    rt = r - 1;
                    ct = c - 1;
                    while ((rt >= 0) && (ct >= 0))
                    {
                        if (pieces[rt--][ct--] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt + 1][ct + 1] != normalPiece) && (pieces[rt + 1][ct + 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 >= 0) && (ct2 >= 0))
                                {
                                    if (pieces[rt2--][ct2--] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 + 1, ct2 + 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }

                if (direction != 3)
                {
                    rt = r - 1;
                    ct = c + 1;
                    while ((rt >= 0) && (ct < COLS))
                    {
                        if (pieces[rt--][ct++] == PieceType.EMPTY_SQUARE)
                        {
                            continue;
                        }
                        else
                        {
                            if ((pieces[rt + 1][ct - 1] != normalPiece) && (pieces[rt + 1][ct - 1] != kingPiece))
                            {
                                int rt2 = rt, ct2 = ct;
                                while ((rt2 >= 0) && (ct2 < COLS))
                                {
                                    if (pieces[rt2--][ct2++] == PieceType.EMPTY_SQUARE)
                                    {
                                        moves.Add(new Move(r, c, rt2 + 1, ct2 - 1, true));
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }

                            }

                            break;
                        }
                    }
                }
            }

            // The greedy filter is applied to the follow-up captures too. It performs and undoes
            // moves on pieces, so nothing else may change the board during this call.
            if (Settings.greedyJump)
            {
                List<Move> bestMoves = new List<Move>();
                getMostGreedyJump(moves, turn, bestMoves);
                if (bestMoves.Count > 0)
                {
                    moves.Clear();
                    moves = bestMoves;
                }
            }

            // Didn't have any moves, return null
            if (moves.Count == 0)
            {
                return null;
            }

            int size = moves.Count;
            legalMoves = new Move[size];
            for (int i = 0; i < size; i++)
            {
				legalMoves[i] = moves[i];
            }

            // Return all the possible moves
            return moves;
        }

        /// <summary>
        /// Checks if it is valid to jump a piece.
        /// </summary>
        /// <returns><c>true</c>, if jump was caned, <c>false</c> otherwise.</returns>
        /// <param name="player">Player.</param>
        /// <param name="r1"> the initial row.</param>
        /// <param name="c1"> the initial column.</param>
        /// <param name="r2"> the row to jump over.</param>
        /// <param name="c2"> the column to jump over.</param>
        /// <param name="r3"> the row to land on.</param>
        /// <param name="c3"> the column to land on.</param>
        private bool canJump(Turn player, int r1, int c1, int r2, int c2, int r3, int c3)
        {
            // Check to make sure that it will be inside the board
            if ((r3 < 0) || (r3 >= ROWS) || (c3 < 0) || (c3 >= COLS))
            {
                return false;
            }

            // Checks to make sure that the landing square is empty
            if (pieces[r3][c3] != PieceType.EMPTY_SQUARE)
            {
                return false;
            }

            // Check all player specific possibilities
            if (player == Turn.PLAYER_1)
            {
                // Piece can't move backwards
                if ((!Settings.backwardMove) && (pieces[r1][c1] == PieceType.PLAYER_1_NORMAL) && (c3 < c1))
                {
                    return false;
                }

                // Checks to make sure that the middle piece is an opponent
                if ((pieces[r2][c2] != PieceType.PLAYER_2_NORMAL) && (pieces[r2][c2] != PieceType.PLAYER_2_KING))
                {
                    return false;
                }
            }
            else
            {
                // Piece can't move backwards
                if ((!Settings.backwardMove) && (pieces[r1][c1] == PieceType.PLAYER_2_NORMAL) && (c3 > c1))
                {
                    return false;
                }

                // Checks to make sure that the middle piece is an opponent
                if ((pieces[r2][c2] != PieceType.PLAYER_1_NORMAL) && (pieces[r2][c2] != PieceType.PLAYER_1_KING))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Checks if it is valid for the player's piece to move to a certain square.
        /// </summary>
        /// <returns><c>true</c>, if move was caned, <c>false</c> otherwise.</returns>
        /// <param name="player">Player.</param>
        /// <param name="r1"> the initial row.</param>
        /// <param name="c1"> the initial column.</param>
        /// <param name="r2"> the row to go to>.</param>
        /// <param name="c2"> the column to go to.</param>
        private bool canMove(Turn player, int r1, int c1, int r2, int c2)
        {
            // Check to make sure that it will be inside the board
            if ((r2 < 0) || (r2 >= ROWS) || (c2 < 0) || (c2 >= COLS))
            {
                return false;
            }

            // Checks to make sure that the square is empty
            if (pieces[r2][c2] != PieceType.EMPTY_SQUARE)
            {
                return false;
            }

            // Check all player specific possibilities
            if (player == Turn.PLAYER_1)
            {
                // Piece can't move backwards
                if ((pieces[r1][c1] == PieceType.PLAYER_1_NORMAL) && (c2 < c1))
                {
                    return false;
                }
            }
            else
            {
                // Piece can't move backwards
                if ((pieces[r1][c1] == PieceType.PLAYER_2_NORMAL) && (c2 > c1))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the total number of pieces equals to the input piece.
        /// </summary>
        /// <returns>The total piece.</returns>
        /// <param name="piece">Piece.</param>
        internal virtual int getTotalPiece(PieceType piece)
        {
            int total = 0;
            for (int r = 0; r < ROWS; r++)
            {
                for (int c = 0; c < COLS; c++)
                {
                    if (pieces[r][c] == piece)
                    {
                        total++;
                    }
                }
            }

            return total;
        }

        /// <summary>
        /// Gets a move that equals to an input.
        /// </summary>
        /// <returns>The move.</returns>
        /// <param name="fromRow">From row.</param>
        /// <param name="fromCol">From col.</param>
        /// <param name="toRow">To row.</param>
        /// <param name="toCol">To col.</param>
        internal virtual Move getMove(int fromRow, int fromCol, int toRow, int toCol)
        {
            // This searches only the last stored legalMoves array and returns null when there is
            // no match or no array.
            if (legalMoves != null)
            {
                for (int i = 0; i < legalMoves.Length; i++)
                {
                    if ((legalMoves[i].fromRow == fromRow) && (legalMoves[i].fromCol == fromCol) && (legalMoves[i].toRow == toRow) && (legalMoves[i].toCol == toCol))
                    {
                        return (legalMoves[i]);
                    }
                }
            }

            return null;
        }
    }
}
