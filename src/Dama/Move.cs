/*
 * Represents one checkers move and applies it to, or takes it back from, a board held as a jagged
 * PieceType array indexed [row][col]. perform moves the piece and removes any captured piece. It
 * also crowns the piece when it reaches the edge column, recording jumpRow, jumpCol, eatenPiece
 * and the crowning flags. undo reads those same fields back, so it must run on the same instance
 * after that instance's perform. Follow-on jumps wait in listOfMove, while analyzeBoard and
 * checkCaptureTypeTwo collect line captures as EatenPiece entries in eatenPieces. Board size and
 * rule variant come from the static Settings.
 */
using Calmezo;
using System.Collections.Generic;
namespace Dama
{
    public class Move
    {
        internal int fromRow;

        internal int fromCol;

        internal int toRow;

        internal int toCol;

        /// <summary>
        /// Squares collected by analyzeBoard and checkCaptureTypeTwo; the four-argument constructor
        /// creates it empty, and those methods append to it.
        /// </summary>
        internal IList<EatenPiece> eatenPieces;

        /// <summary>
        /// Kind of the single piece perform removed; undo writes it back at jumpRow, jumpCol and
        /// then resets it to PieceType.NULL.
        /// </summary>
        internal PieceType eatenPiece;

        /// <summary>
        /// Set by perform when it crowns the moved piece, except for a Russian capture, which sets
        /// isCrownedInJump instead; either flag tells undo to demote.
        /// </summary>
        internal bool isJustKing = false;

        internal bool isCrownedInJump = false;

        internal bool isUndo = false;

		/// <summary>
		/// FIFO queue of follow-on jump moves: addJumpMove appends, getMove takes from the front
		/// and clearJumpMoveList empties it.
		/// </summary>
		internal List<Move> listOfMove = new List<Move> ();

		/// <summary>
		/// Square of the piece captured by perform; undo reads it, with jumpCol, to put that piece
		/// back.
		/// </summary>
		internal int jumpRow;

		internal int jumpCol;

		/// <summary>
		/// Set once perform captures a piece; on long king moves undo relies on it to tell a
		/// capture from a plain slide, and clears it after restoring.
		/// </summary>
		internal bool isJump = false;
      
        /// <summary>
        /// r1, c1 are the source row and column, and r2, c2 the destination row and column.
        /// </summary>
        internal Move(int r1, int c1, int r2, int c2,bool isJump)
        {
            this.fromRow = r1;
            this.fromCol = c1;
            this.toRow = r2;
            this.toCol = c2;
			this.isJump = isJump;
        }
        internal Move(int r1, int c1, int r2, int c2)
        {
            this.fromRow = r1;
            this.fromCol = c1;
            this.toRow = r2;
            this.toCol = c2;
            this.eatenPieces = new List<EatenPiece>();
        }
        public override string ToString()
        {
            // Gives, for example, "from:2,3 to:4,5".
            return "from:" + this.fromRow + "," + this.fromCol + " to:" + this.toRow + "," + this.toCol;
        }

        /// <summary>
        /// One square taken by a line capture; restore puts its recorded type back on a board and
        /// clear empties the square.
        /// </summary>
        internal class EatenPiece
        {
            private readonly Move outerInstance;

            internal int row;

            internal int col;

            internal PieceType type;

            internal EatenPiece(Move outerInstance, int row, int col, PieceType type)
            {
                this.outerInstance = outerInstance;
                this.row = row;
                this.col = col;
                this.type = type;
            }

            internal virtual void restore(PieceType[][] pieces)
            {
                pieces[this.row][this.col] = this.type;
            }

            internal virtual void clear(PieceType[][] pieces)
            {
                pieces[this.row][this.col] = PieceType.EMPTY_SQUARE;
            }
        }

        internal virtual void addJumpMove(Move m)
        {
            listOfMove.Add(m);
        }

        internal virtual void clearJumpMoveList(){
            listOfMove.Clear ();
        }

        /// <summary>
        /// Removes and returns the oldest queued jump, or returns null when the queue is empty, so
        /// a caller can loop until it gets null.
        /// </summary>
        internal virtual Move getMove()
        {
            if ( listOfMove.Count > 0 )
            {
                Move m = listOfMove[0] ;
                listOfMove.RemoveAt(0) ;
                return m ;
            }
            else
            {
                return null ;
            }
        }

        internal virtual void perform(PieceType[][] pieces)
        {
            // The piece moves first, so the capture checks below see it on the destination and see
            // the source square as empty.
            pieces[this.toRow][this.toCol] = pieces[this.fromRow][this.fromCol];
            pieces[this.fromRow][this.fromCol] = PieceType.EMPTY_SQUARE;

			// Normal pieces, and every piece when long moves are off, capture only by a two-row
			// jump; kings with long moves use the diagonal scan below.
			if ( !Settings.longMove || pieces[this.toRow][this.toCol] == PieceType.PLAYER_1_NORMAL || pieces[this.toRow][this.toCol] == PieceType.PLAYER_2_NORMAL ) {
				if  (this.fromRow -this.toRow == 2 || this.fromRow -toRow == -2) {
					// The captured square is the midpoint: from (2,3) to (4,5) gives (3,4).
					this.jumpRow = (this.fromRow+this.toRow)/2;
					this.jumpCol = (this.fromCol+this.toCol)/2;
					this.eatenPiece = pieces[this.jumpRow][this.jumpCol];
					pieces[this.jumpRow][this.jumpCol] = PieceType.EMPTY_SQUARE;
					this.isJump = true;
				}
			} else {
				// A one-row move captures nothing; a longer one walks the diagonal toward the
				// destination and takes the first occupied square it finds.
				if  (this.fromRow -this.toRow >= 2 || this.fromRow -toRow <= -2) {
					if (this.fromRow > this.toRow && this.fromCol > this.toCol) {
						int row = this.fromRow;
						int col = this.fromCol;
						while (row  > this.toRow && col > this.toCol) {
							// The post-decrement tests a square before stepping, so the first test
							// is the now-empty source and the destination is never tested; row+1,
							// col+1 is the square just tested. From (6,6) to (3,3) the walk tests
							// (6,6), (5,5) and (4,4).
							if (pieces [row--] [col--] != PieceType.EMPTY_SQUARE) {
								jumpRow = row+1;
								jumpCol = col+1;
								this.isJump = true;
								eatenPiece = pieces[row+1][col+1];
								pieces[row+1][col+1] = PieceType.EMPTY_SQUARE;
								break;
							}
						}
					}
					if (this.fromRow > this.toRow && this.fromCol < this.toCol) {
						int row = this.fromRow;
						int col = this.fromCol;
						while (row  > this.toRow && col < this.toCol) {
							// Same walk toward higher columns; col-1 undoes the post-increment.
							if (pieces [row--] [col++] != PieceType.EMPTY_SQUARE) {
								jumpRow = row+1;
								jumpCol = col-1;
								this.isJump = true;
								eatenPiece = pieces[row+1][col-1];
								pieces[row+1][col-1] = PieceType.EMPTY_SQUARE;
								break;
							}
						}
					}
					if (this.fromRow < this.toRow && this.fromCol < this.toCol) {
						int row = this.fromRow;
						int col = this.fromCol;
						while (row  < this.toRow && col < this.toCol) {
							// Toward higher rows and columns; row-1 and col-1 undo the
							// post-increments.
							if (pieces [row++] [col++] != PieceType.EMPTY_SQUARE) {
								jumpRow = row-1;
								jumpCol = col-1;
								this.isJump = true;
								eatenPiece = pieces[row-1][col-1];
								pieces[row-1][col-1] = PieceType.EMPTY_SQUARE;
								break;
							}
						}
					}
					if (this.fromRow < this.toRow && this.fromCol > this.toCol) {
						int row = this.fromRow;
						int col = this.fromCol;
						while (row  < this.toRow && col > this.toCol) {
							if (pieces [row++] [col--] != PieceType.EMPTY_SQUARE) {
								jumpRow = row-1;
								jumpCol = col+1;
								this.isJump = true;
								eatenPiece = pieces[row-1][col+1];
								pieces[row-1][col+1] = PieceType.EMPTY_SQUARE;
								break;
							}
						}
					}
				}
			}

            // Crowning depends on the destination column: player 2 crowns at column 0 and player 1
            // at the last column.
            if (this.toCol == 0 && pieces[this.toRow][this.toCol] == PieceType.PLAYER_2_NORMAL)
            {
                // In Polish checkers a piece that arrives by capture is not crowned here.
                if(Settings.isPolishCheckers && this.isJump){
				} else {
					pieces[this.toRow][this.toCol] = PieceType.PLAYER_2_KING;
					isJustKing = true;
					// In Russian checkers the piece is crowned during a capture and goes on capturing,
					// so isJustKing is cleared; isCrownedInJump lets undo demote it.
					if(Settings.isRussianCheckers && this.isJump){
						isJustKing = false;
						isCrownedInJump = true;
					}
				}
            }

			// Last column index: 7 for a board 8 wide, 9 for 10 and 11 for 12. The ternary gives 9
			// for every size except EIGHT, and TWELVE then overrides it.
			int specialRow = (Settings.boardSize == Settings.BoardSize.EIGHT)?7:9;
			if ( Settings.boardSize == Settings.BoardSize.TWELVE ) {
				specialRow = 11;
			}
            if (this.toCol == specialRow && pieces[this.toRow][this.toCol] == PieceType.PLAYER_1_NORMAL)
            {
				if(Settings.isPolishCheckers && this.isJump){
				} else {
					pieces[this.toRow][this.toCol] = PieceType.PLAYER_1_KING;
					this.isJustKing = true;
					if(Settings.isRussianCheckers && this.isJump){
						isJustKing = false;
						isCrownedInJump = true;
					}
				}
            }
        }

        internal virtual void undo(PieceType[][] pieces)
        {
            // Reverses perform's first two steps; the piece now stands on the source square, which
            // is where the checks below look.
            pieces[this.fromRow][this.fromCol] = pieces[this.toRow][this.toCol];
            pieces[this.toRow][this.toCol] = PieceType.EMPTY_SQUARE;

			// The branch is chosen from the piece before demotion. With long moves on, a piece
			// crowned during its jump is a king here and takes the else branch, which still
			// restores the captured piece because isJump is set.
			if ( !Settings.longMove || pieces[this.fromRow][this.fromCol] == PieceType.PLAYER_1_NORMAL || pieces[this.fromRow][this.fromCol] == PieceType.PLAYER_2_NORMAL ) {
				// A short capture is recognised by the two-row distance alone, the same test
				// perform used.
				if  (this.fromRow -this.toRow == 2 || this.fromRow -toRow == -2) {
					pieces [this.jumpRow] [this.jumpCol] = this.eatenPiece;
					this.eatenPiece = PieceType.NULL;
					this.isJump = false;
				}
			} else {
				// A long king move that took nothing has no captured square to put back.
				if  (this.isJump && (this.fromRow -this.toRow >= 2 || this.fromRow -toRow <= -2)) {
					pieces [this.jumpRow] [this.jumpCol] = this.eatenPiece;
					this.eatenPiece = PieceType.NULL;
					this.isJump = false;
				}
			}
				
            // Demotes only when perform crowned the piece, so a piece that was already a king stays
            // a king.
            if (this.isJustKing || this.isCrownedInJump)
            {
                this.isJustKing = false;
                this.isCrownedInJump = false;
                // Demotion tests the destination column but the piece on the source square, since
                // the piece has already moved back.
                if (this.toCol == 0 && pieces[this.fromRow][this.fromCol] == PieceType.PLAYER_2_KING)
                {
                    pieces[this.fromRow][this.fromCol] = PieceType.PLAYER_2_NORMAL;
                }

				int specialRow = (Settings.boardSize == Settings.BoardSize.EIGHT)?7:9;
				if ( Settings.boardSize == Settings.BoardSize.TWELVE ) {
					specialRow = 11;
				}
                if (this.toCol == specialRow && pieces[this.fromRow][this.fromCol] == PieceType.PLAYER_1_KING)
                {
                    pieces[this.fromRow][this.fromCol] = PieceType.PLAYER_1_NORMAL;
                }
            }
        }

        internal virtual void analyzeBoard(int row, int col, PieceType[][] pieces)
        {
            // player is whatever stands on (row,col). enemy is PLAYER_2_NORMAL only when player is
            // PLAYER_1_NORMAL, and PLAYER_1_NORMAL for any other value, so kings never count as
            // enemies.
            PieceType player = pieces[row][col];
            PieceType enemy;
            if (player == PieceType.PLAYER_1_NORMAL)
            {
                enemy = PieceType.PLAYER_2_NORMAL;
            }
            else
            {
                enemy = PieceType.PLAYER_1_NORMAL;
            }

            // Both values are the board's edge length; the INT one bounds column scans and the
            // CHAR one bounds row scans.
            int BOARD_SIZE_CHAR = 8;
            int BOARD_SIZE_INT = 8;
			if ( Settings.boardSize == Settings.BoardSize.TEN ) {
				BOARD_SIZE_CHAR = 10;
				BOARD_SIZE_INT = 10;
			}
			if ( Settings.boardSize == Settings.BoardSize.TWELVE ) {
				BOARD_SIZE_CHAR = 12;
				BOARD_SIZE_INT = 12;
			}
            int i;
            bool finished = false;
            int enemiesAfterPlayer;

            // Scans right to the first own piece; if every square between is an enemy, all of them
            // are added. With own pieces at columns 1 and 4 and enemies at 2 and 3, it adds
            // (row,2) and (row,3).
            i = col + 1;
            while (i >= col && i < BOARD_SIZE_INT && !finished)
            {
                if (pieces[row][i] == player)
                {
                    enemiesAfterPlayer = 0;
                    for (int j = col + 1; j < i; j++)
                    {
                        // An empty square ends the count early, so the total can't reach the span.
                        // An empty square at column 3 in that example stops the count at 1, short
                        // of 2, and nothing is added.
                        if (pieces[row][j] == PieceType.EMPTY_SQUARE)
                        {
                            break;
                        }
                        if (pieces[row][j] == enemy)
                        {
                            enemiesAfterPlayer++;
                        }
                    }
                    // An adjacent own piece gives a span of 0 and adds nothing.
                    if (enemiesAfterPlayer == i - col - 1)
                    {
                        for (int j = col + 1; j < i; j++)
                        {
                            this.eatenPieces.Add(new EatenPiece(this, row, j, enemy));
                        }
                    }

                    // The scan stops at the first own piece whether or not it captured, so pieces
                    // beyond that piece are never reached.
                    finished = true;
                }
            i++;
            }

            finished = false;

            // The same check runs to the left, then upward and then downward, each adding to
            // eatenPieces.
            i = col - 1;
            while (i <= col && i >= 0 && !finished)
            {
                if (pieces[row][i] == player)
                {
                    enemiesAfterPlayer = 0;
                    for (int j = col - 1; j > i; j--)
                    {
                        if (pieces[row][j] == PieceType.EMPTY_SQUARE)
                        {
                            break;
                        }
                        if (pieces[row][j] == enemy)
                        {
                            enemiesAfterPlayer++;
                        }
                    }
                    if (enemiesAfterPlayer == col - i - 1)
                    {
                        for (int j = col - 1; j > i; j--)
                        {
                            this.eatenPieces.Add(new EatenPiece(this, row, j, enemy));
                        }
                    }

                    finished = true;
                }
            i--;
            }

            finished = false;

            i = row - 1;
            while (i <= row && i >= 0 && !finished)
            {
                if (pieces[i][col] == player)
                {
                    enemiesAfterPlayer = 0;
                    for (int j = row - 1; j > i; j--)
                    {
                        if (pieces[j][col] == PieceType.EMPTY_SQUARE)
                        {
                            break;
                        }
                        if (pieces[j][col] == enemy)
                        {
                            enemiesAfterPlayer++;
                        }
                    }
                    if (enemiesAfterPlayer == row - i - 1)
                    {
                        for (int j = row - 1; j > i; j--)
                        {
                            this.eatenPieces.Add(new EatenPiece(this, j, col, enemy));
                        }
                    }

                    finished = true;
                }
            i--;
            }

            finished = false;

            i = row + 1;
            while (i >= row && i < BOARD_SIZE_CHAR && !finished)
            {
                if (pieces[i][col] == player)
                {
                    enemiesAfterPlayer = 0;
                    for (int j = row + 1; j < i; j++)
                    {
                        if (pieces[j][col] == PieceType.EMPTY_SQUARE)
                        {
                            break;
                        }
                        if (pieces[j][col] == enemy)
                        {
                            enemiesAfterPlayer++;
                        }
                    }
                    if (enemiesAfterPlayer == i - row - 1)
                    {
                        for (int j = row + 1; j < i; j++)
                        {
                            this.eatenPieces.Add(new EatenPiece(this, j, col, enemy));
                        }
                    }
                    finished = true ;
                }
            i++;
            }

        }

        /// <summary>
        /// Looks right along the row, and then up the column, for the first enemy. From that enemy
        /// it scans back the other way to the next enemy, and if every square between the two is
        /// the player's, both enemies are added. With enemies at columns 0 and 3 and own pieces at
        /// 1 and 2, starting from column 2, it adds (row,3) and (row,0).
        /// </summary>
        internal virtual void checkCaptureTypeTwo(int row, int col, PieceType[][] pieces)
        {
            
            PieceType player = pieces[row][col];
            PieceType enemy;
            
            if (player == PieceType.PLAYER_1_NORMAL)
            {
                enemy = PieceType.PLAYER_2_NORMAL;
            }
            else
            {
                enemy = PieceType.PLAYER_1_NORMAL;
            }
			
            bool finished = false;

            int BOARD_SIZE_CHAR = 8;
            int BOARD_SIZE_INT = 8;
			if ( Settings.boardSize == Settings.BoardSize.TEN ) {
				BOARD_SIZE_CHAR = 10;
				BOARD_SIZE_INT = 10;
			}
			if ( Settings.boardSize == Settings.BoardSize.TWELVE ) {
				BOARD_SIZE_CHAR = 12;
				BOARD_SIZE_INT = 12;
			}

            int i;
            int j;
            int playersBetween;

            i = col + 1;
            while (i >= col && i < BOARD_SIZE_INT && !finished)
            {
                if (pieces[row][i] == enemy)
                {
                    playersBetween = 0;
                    // The backward scan passes over (row,col) itself and counts only player
                    // pieces, so an empty or other square between makes the count fall short.
                    for (j = i - 1; j >= 0 && pieces[row][j] != enemy; j--)
                    {
                        if (pieces[row][j] == player)
                        {
                            playersBetween++;
                        }
                    }
                    // If no second enemy is found, the loop ends at -1. Clamping to 0 only keeps
                    // the index in range, and that square was already found not to be an enemy, so
                    // nothing is added.
                    if (j < 0)
                    {
                        j = 0;
                    }

                    if (pieces[row][j] == enemy && playersBetween == i - j - 1)
                    {
                        this.eatenPieces.Add(new EatenPiece(this, row, i, enemy));
                        this.eatenPieces.Add(new EatenPiece(this, row, j, enemy));
                    }

                    finished = true;
                }
            i++;
            }

            finished = false;

            // The column check runs upward to the first enemy, then downward from it to the next
            // enemy, mirroring the row check.
            i = row - 1;
            while (i <= row && i >= 0 && !finished)
            {
                if (pieces[i][col] == enemy)
                {
                    playersBetween = 0;
                    for (j = i + 1; j < BOARD_SIZE_CHAR && pieces[j][col] != enemy; j++)
                    {
                        if (pieces[j][col] == player)
                        {
                            playersBetween++;
                        }
                    }
                    // Same clamp at the bottom edge: the last row was already found not to be an
                    // enemy.
                    if (j > BOARD_SIZE_CHAR - 1)
                    {
                        j = BOARD_SIZE_CHAR - 1;
                    }

                    if (pieces[j][col] == enemy && playersBetween == j - i - 1)
                    {
                        this.eatenPieces.Add(new EatenPiece(this, i, col, enemy));
                        this.eatenPieces.Add(new EatenPiece(this, j, col, enemy));
                    }

                    finished = true;
                }
            i--;
            }
        }
    }
}
