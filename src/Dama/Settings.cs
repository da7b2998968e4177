/*
 * Holds game options as static fields, so every screen reads and writes one shared set of values
 * without creating an instance. getShowAds returns true whatever setShowAds was given.
 */
using UnityEngine;

namespace Dama {
    public class Settings {
        public enum GameType { ONE_PLAYER, TWO_PLAYER, ONLINE };
        public enum Level { BEGINNER, INTERMEDIATE, EXPERT };
        public enum BoardSize { EIGHT, TEN, TWELVE };
        public enum Mode { STANDARD, SUAP };

        /// <summary>
        /// With no initializer, an enum field starts at its first member. A fresh run therefore has
        /// ONE_PLAYER here, EIGHT for boardSize and STANDARD for mode. Uninitialized bools start
        /// false.
        /// </summary>
        public static GameType gameType;
        public static bool playerFirst = true;
        public static Level level = Level.INTERMEDIATE;
        public static bool soundEnabled = true;
        public static bool isFlipBoard;
        public static BoardSize boardSize;
        public static bool isPolishCheckers;
        public static bool isRussianCheckers;
        public static bool isStraightCheckers;
        public static bool forceJump;
        public static bool longMove;
        public static bool backwardMove;
        public static bool greedyJump;
        public static Mode mode;

        public static bool getShowAds() {
            return true;
        }

        public static void setShowAds(bool isShow) {}

        public static void load() {}

        public static void save() {}
    }
}
