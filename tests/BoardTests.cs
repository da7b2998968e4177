/*
 * Exercises the checkers rules engine directly, without a scene: legal-move generation, forced and
 * chained captures, the greedy longest-chain rule, long-range kings, crowning, undo and the
 * AlfaBeta search. Rules resets the static Settings flags that the engine reads, and each test
 * calls it before building a board. With builds a cleared BoardEight holding chosen pieces. Moves
 * lists the legal moves as strings such as "from:2,2 to:4,4".
 */
using System.Collections.Generic;
using System.Linq;
using Dama;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>The rules engine: Board, Move and AlfaBeta, under the rule flags that Jogo sets.</summary>
public class BoardTests
{
    /// <summary>
    /// Every flag is set on each call, since values left by an earlier test would otherwise carry
    /// over.
    /// </summary>
    static void Rules(bool longMove = false, bool greedy = false, bool backward = false)
    {
        Settings.isFlipBoard = false;
        Settings.boardSize = Settings.BoardSize.EIGHT;
        Settings.forceJump = true;
        Settings.longMove = longMove;
        Settings.greedyJump = greedy;
        Settings.backwardMove = backward;
        Settings.isPolishCheckers = false;
        Settings.isRussianCheckers = false;
    }

    /// <summary>An empty board with the pieces given as (row, col, piece).</summary>
    static BoardEight With(params (int r, int c, PieceType p)[] pieces)
    {
        var board = new BoardEight();
        // Clears every square of the opening layout that the constructor fills in, before the
        // given pieces are placed.
        foreach (var row in board.pieces) for (int c = 0; c < 8; c++) row[c] = PieceType.EMPTY_SQUARE;
        foreach (var (r, c, p) in pieces) board.pieces[r][c] = p;
        return board;
    }

    static List<string> Moves(Board board, Board.Turn turn) =>
        (board.getLegalMoves(turn) ?? new List<Move>()).Select(m => m.ToString()).ToList();

    const PieceType P1 = PieceType.PLAYER_1_NORMAL, P2 = PieceType.PLAYER_2_NORMAL, K1 = PieceType.PLAYER_1_KING;

    [Fact]
    public void OpeningGivesTwelvePiecesASideAndSevenMoves()
    {
        Rules();
        var board = new BoardEight();
        Assert.Equal(12, board.getTotalPiece(P1));
        Assert.Equal(12, board.getTotalPiece(P2));
        Assert.Equal(7, Moves(board, Board.Turn.PLAYER_1).Count);
        // Every opening move of player 1 lands in column 3, so player 1's men advance along the
        // columns, as the crowning test on column 7 also shows.
        Assert.All(board.getLegalMoves(Board.Turn.PLAYER_1), m => Assert.Equal(3, m.toCol));
    }

    [Fact]
    public void CaptureIsForcedAndChainsOnFromTheLandingSquare()
    {
        Rules();
        var board = With((2, 2, P1), (3, 3, P2), (5, 5, P2), (0, 6, P1));
        // The capture of 3,3 is the only move listed: forced capture leaves out every plain step,
        // including the one for the piece at 0,6.
        Assert.Equal(new[] { "from:2,2 to:4,4" }, Moves(board, Board.Turn.PLAYER_1));
        board.selectPiece(2, 2);
        // checkMove refuses the plain step to 1,7 and accepts the jump, which empties the captured
        // square 3,3.
        Assert.False(board.checkMove(1, 7));
        Assert.True(board.checkMove(4, 4));
        Assert.Equal(PieceType.EMPTY_SQUARE, board.pieces[3][3]);
        // currentMove is the jump just made. From its landing square 4,4, the only follow-on
        // capture is over 5,5 to 6,6.
        var next = board.getLegalJumpsFrom(Board.Turn.PLAYER_1, board.currentMove);
        Assert.Equal("from:4,4 to:6,6", Assert.Single(next).ToString());
    }

    [Fact]
    public void GreedyRuleKeepsOnlyTheStartsOfTheLongestChains()
    {
        var layout = new List<(int, int, PieceType)> { (0, 0, P1), (7, 1, P1), (1, 1, P2), (3, 3, P2), (6, 2, P2), (6, 4, P2), (6, 6, P2) };
        Rules(greedy: false);
        // Without the greedy rule, the first jump of each of the two pieces counts, giving two
        // moves.
        Assert.Equal(2, Moves(With(layout.ToArray()), Board.Turn.PLAYER_1).Count);
        Rules(longMove: true, greedy: true, backward: true);
        var board = With(layout.ToArray());
        // With greedy on, 7,1 can chain over 6,2, 6,4 and 6,6 for three captures, the last one
        // moving backward. The piece at 0,0 takes only two, over 1,1 and 3,3, so only 7,1's first
        // jump remains.
        Assert.Equal(new[] { "from:7,1 to:5,3" }, Moves(board, Board.Turn.PLAYER_1));
        board.selectPiece(7, 1);
        Assert.True(board.checkMove(5, 3));
        Assert.Equal("from:5,3 to:7,5", Assert.Single(board.getLegalJumpsFrom(Board.Turn.PLAYER_1, board.currentMove)).ToString());
        layout.Remove((6, 6, P2));
        // Without 6,6 both chains take two pieces, so both starting jumps are kept again.
        Assert.Equal(2, Moves(With(layout.ToArray()), Board.Turn.PLAYER_1).Count);
    }

    [Fact]
    public void LongRangeKingCapturesFromAfarAndLandsBeyond()
    {
        Rules(longMove: true, backward: true);
        var board = With((0, 0, K1), (3, 3, P2));
        var moves = Moves(board, Board.Turn.PLAYER_1);
        // The king captures 3,3 from 0,0 and may land past it, for example on 6,6. Forced capture
        // rules out the plain step to 1,1.
        Assert.Contains("from:0,0 to:6,6", moves);
        Assert.DoesNotContain("from:0,0 to:1,1", moves);
        board.selectPiece(0, 0);
        Assert.True(board.checkMove(6, 6));
        Assert.Equal(K1, board.pieces[6][6]);
        Assert.Equal(0, board.getTotalPiece(P2));
    }

    [Fact]
    public void ManIsCrownedOnTheLastColumn()
    {
        Rules();
        var board = With((2, 6, P1), (7, 1, P2));
        board.selectPiece(2, 6);
        board.getLegalMoves(Board.Turn.PLAYER_1);
        // The step from 2,6 to 3,7 reaches column 7. The man becomes a king there and isJustKing
        // is set on the move.
        Assert.True(board.checkMove(3, 7));
        Assert.Equal(K1, board.pieces[3][7]);
        Assert.True(board.currentMove.isJustKing);
    }

    [Fact]
    public void UndoRestoresTheBoard()
    {
        Rules(longMove: true, backward: true);
        var board = With((0, 0, P2), (2, 2, K1), (5, 5, P2), (3, 5, P1), (4, 6, P2));
        var before = board.copyBoard();
        // Each move of either side is performed and undone on the same array, and the board must
        // match the copy after every one.
        foreach (var m in board.getLegalMoves(Board.Turn.PLAYER_1).Concat(board.getLegalMoves(Board.Turn.PLAYER_2)))
        {
            m.perform(board.pieces);
            m.undo(board.pieces);
            Assert.Equal(before, board.pieces);
        }
        // makeMove followed by board.undo for player 1 must also give back the starting layout.
        board.makeMove(new Move(2, 2, 4, 4), false);
        Assert.True(board.undo(Board.Turn.PLAYER_1));
        Assert.Equal(before, board.pieces);
        Rules();
        // With Russian rules on, the capture over 6,6 leaves a king on 7,7. Undo must turn it back
        // into the man on 5,5 and restore the captured piece.
        Settings.isRussianCheckers = true;
        board = With((5, 5, P1), (6, 6, P2));
        before = board.copyBoard();
        var crowning = Assert.Single(board.getLegalMoves(Board.Turn.PLAYER_1));
        crowning.perform(board.pieces);
        Assert.Equal(K1, board.pieces[7][7]);
        crowning.undo(board.pieces);
        Assert.Equal(before, board.pieces);
    }

    [Fact]
    public void AlfaBetaTakesTheWinningCaptureAndLeavesTheBoardAsItWas()
    {
        Rules();
        Settings.level = Settings.Level.EXPERT;
        var board = With((4, 4, P2), (3, 3, P1), (6, 6, P2));
        var before = board.copyBoard();
        // The move chosen is player 2's: the piece on 4,4 takes 3,3 and lands on 2,2. The search
        // must leave the board as it found it.
        Move move = new AlfaBeta(board).getMove(true);
        Assert.Equal("from:4,4 to:2,2", move.ToString());
        Assert.Equal(before, board.pieces);
        // A board holding only a player-2 piece gives no move for getMove(false), so it returns
        // null.
        Assert.Null(new AlfaBeta(With((4, 4, P2))).getMove(false));
    }
}
