// Stand-in for the Checkers package that the Teste scene tries out (Checkers, Checkers.Agents):
// a small 8x8 game with forced captures and multi-jumps, and minimax agents.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace Checkers
{
    public enum Player { One, Two }

    public struct Point
    {
        public int X, Y;
        public Point(int x, int y) { X = x; Y = y; }
    }

    public class Piece
    {
        public Point Location;
        public Player Player;
        public bool IsKing;
    }

    /// <summary>A piece's move: the squares it lands on, in order, and the pieces it takes.</summary>
    public class CheckersMove
    {
        public Point From;
        public List<Point> Path = new List<Point>();
        public List<Point> Captured = new List<Point>();
    }

    /// <summary>The 64 squares, row by row; an empty square is null.</summary>
    public class CheckersBoard : IEnumerable<Piece>
    {
        internal Piece[,] squares = new Piece[8, 8];
        public Piece this[int x, int y] => x < 0 || y < 0 || x > 7 || y > 7 ? null : squares[x, y];
        internal static bool Inside(int x, int y) => x >= 0 && y >= 0 && x < 8 && y < 8;

        public IEnumerator<Piece> GetEnumerator()
        {
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++) yield return squares[x, y];
        }

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }

    public class CheckersGame
    {
        public CheckersBoard Board { get; } = new CheckersBoard();
        public Player CurrentPlayer { get; private set; }

        /// <summary>Sets the twelve pieces a side on the dark squares; player One moves first.</summary>
        public void Play()
        {
            Board.squares = new Piece[8, 8];
            for (int y = 0; y < 8; y++)
                for (int x = 0; x < 8; x++)
                    if ((x + y) % 2 == 1 && (y < 3 || y > 4))
                        Board.squares[x, y] = new Piece { Location = new Point(x, y), Player = y < 3 ? Player.One : Player.Two };
            CurrentPlayer = Player.One;
        }

        public List<CheckersMove> GetLegalMoves() => GetLegalMoves(CurrentPlayer);

        /// <summary>Captures are forced; a capture goes on while the piece can take again.</summary>
        public List<CheckersMove> GetLegalMoves(Player player)
        {
            var jumps = new List<CheckersMove>();
            var steps = new List<CheckersMove>();
            foreach (var p in Board.Where(p => p != null && p.Player == player).ToList())
            {
                var start = new CheckersMove { From = p.Location };
                Jumps(p, p.Location, start, jumps);
                foreach (var (dx, dy) in Directions(p))
                {
                    int x = p.Location.X + dx, y = p.Location.Y + dy;
                    if (CheckersBoard.Inside(x, y) && Board[x, y] == null)
                        steps.Add(new CheckersMove { From = p.Location, Path = { new Point(x, y) } });
                }
            }
            return jumps.Count > 0 ? jumps : steps;
        }

        static IEnumerable<(int, int)> Directions(Piece p)
        {
            int forward = p.Player == Player.One ? 1 : -1;
            yield return (-1, forward);
            yield return (1, forward);
            if (p.IsKing) { yield return (-1, -forward); yield return (1, -forward); }
        }

        void Jumps(Piece p, Point at, CheckersMove sofar, List<CheckersMove> found)
        {
            bool more = false;
            foreach (var (dx, dy) in Directions(p))
            {
                int ox = at.X + dx, oy = at.Y + dy, lx = at.X + 2 * dx, ly = at.Y + 2 * dy;
                var over = Board[ox, oy];
                if (over == null || over.Player == p.Player || !CheckersBoard.Inside(lx, ly)) continue;
                if (Board[lx, ly] != null && Board[lx, ly] != p) continue;
                if (sofar.Captured.Contains(new Point(ox, oy))) continue;
                more = true;
                var next = new CheckersMove { From = sofar.From, Path = new List<Point>(sofar.Path) { new Point(lx, ly) }, Captured = new List<Point>(sofar.Captured) { new Point(ox, oy) } };
                Jumps(p, new Point(lx, ly), next, found);
            }
            if (!more && sofar.Captured.Count > 0) found.Add(sofar);
        }

        /// <summary>Plays the move: the piece lands, the pieces taken go, a man on the far row is crowned.</summary>
        public void MovePiece(CheckersMove move)
        {
            var p = Board.squares[move.From.X, move.From.Y];
            Board.squares[move.From.X, move.From.Y] = null;
            foreach (var c in move.Captured) Board.squares[c.X, c.Y] = null;
            var to = move.Path[move.Path.Count - 1];
            p.Location = to;
            Board.squares[to.X, to.Y] = p;
            if (to.Y == (p.Player == Player.One ? 7 : 0)) p.IsKing = true;
            CurrentPlayer = CurrentPlayer == Player.One ? Player.Two : Player.One;
        }

        internal CheckersGame Copy()
        {
            var g = new CheckersGame { CurrentPlayer = CurrentPlayer };
            foreach (var p in Board.Where(p => p != null))
                g.Board.squares[p.Location.X, p.Location.Y] = new Piece { Location = p.Location, Player = p.Player, IsKing = p.IsKing };
            return g;
        }
    }
}

namespace Checkers.Agents
{
    public abstract class CheckersAgent
    {
        public abstract CheckersMove NextMove(CheckersGame game);
    }

    /// <summary>Minimax to a depth over the material: a man 1, a king 2.</summary>
    public class MinMaxSimpleAgent : CheckersAgent
    {
        protected readonly int depth;
        public MinMaxSimpleAgent(int depth) { this.depth = depth; }

        public override CheckersMove NextMove(CheckersGame game)
        {
            Player me = game.CurrentPlayer;
            return game.GetLegalMoves().OrderByDescending(m => Value(Play(game, m), me, depth)).FirstOrDefault();
        }

        static CheckersGame Play(CheckersGame game, CheckersMove m)
        {
            var g = game.Copy();
            g.MovePiece(m);
            return g;
        }

        int Value(CheckersGame game, Player me, int left)
        {
            var moves = game.GetLegalMoves();
            if (moves.Count == 0) return game.CurrentPlayer == me ? -1000 : 1000;
            if (left <= 0) return Evaluate(game, me);
            var values = moves.Select(m => Value(Play(game, m), me, left - 1));
            return game.CurrentPlayer == me ? values.Max() : values.Min();
        }

        protected virtual int Evaluate(CheckersGame game, Player me) =>
            game.Board.Where(p => p != null).Sum(p => (p.IsKing ? 2 : 1) * (p.Player == me ? 1 : -1));
    }

    /// <summary>Minimax that also counts how far the men have come.</summary>
    public class MinMaxComplexAgent : MinMaxSimpleAgent
    {
        public MinMaxComplexAgent(int depth) : base(depth) { }

        protected override int Evaluate(CheckersGame game, Player me) =>
            game.Board.Where(p => p != null).Sum(p =>
                (p.IsKing ? 10 : 5 + (p.Player == Player.One ? p.Location.Y : 7 - p.Location.Y) / 2) * (p.Player == me ? 1 : -1));
    }
}
