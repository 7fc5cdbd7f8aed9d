/*
 * Holds fixed tuning numbers for driving, weapons, camera, score, fuel and rewards, plus an
 * experience curve that is computed on demand. ExpToLevel and AllExpToLevel share two static
 * arrays. CalcExpToLevel rebuilds both arrays together whenever a level past their end is asked
 * for. LevelToExp walks the cumulative array upward to turn an experience total back into a level.
 * Nothing is precomputed: the first call of either getter builds the table.
 */
namespace Data
{
    public static class Constants
    {
        public const string SERVER_AUTHENTICATION_ADDRESS = "192.168.1.75";
        public const int SERVER_AUTHENTICATION_PORT = 12399;

        public const string LAST_VERSION = "1.2.2";
        public const string UPDATE_MESSAGE_EN = "What’s new:\n- Clans added";
        public const string UPDATE_MESSAGE_RU = "Что нового:\n- Добавлены кланы";

        //Управление и передвижение
        public const float TANK_ACCELERATION = 80f;
        public const float TANK_MAXSPEED = 12f;
        public const float TANK_ROTATESPEED = 0.81681406f;
        public const float FLIP_DAMAGE_PER_SECOND = 5f;
        public const float RAM_DAMAGE_KOEF = 3000;
        public const float EXPLOSION_FORCE_DAMPING = 0.00003f;
        public const float FALL_DAMAGE_DAMPING = 20f;
        public const float AUTOTARGET_DISTANCE = 300f;
        public const float AUTOTARGET_MAX_ANGLE = 30f;
        public const float AUTOTARGET_MIN_ANGLE = 4f;
        public const float SCATTER_GAIN_MOVE = 4f;
        public const float SCATTER_GAIN_ROTATE = 6f;

        //Оружие и снаряды
        public const float SNIPER_DAMAGE_BONUS = 2.5f;

        //Камера
        public const float MAX_CAMERA_ZOOM = 3f;
        public const float SNIPER_ROTATE_COEF = 0.45f;
        public const float SNIPER_MOVE_COEF = 0.45f;

        //Другое
        public const float AD_REWARD_KOEF = 2;
        public const float MONEY_EXCHANGE_KOEF = 0.002f;
        public const float RAYCAST_MAX_DISTANCE = 1000;
        public const float CAMERA_TARGET_DISTANCE = 1000;
        public const int RESTORE_PRICE = 1;
        public const float RESPAWN_TIME = 11;

        //Score
        public const float SCORE_BY_DAMAGE = 1f;
        public const float SCORE_BY_KILL = 30f;

        public const float SCORE_BY_RAMPAGE = 50f;
        public const float SCORE_BY_DOUBLEKILL = 20f;
        public const float SCORE_BY_TRIPLEKILL = 50f;
        public const float SCORE_BY_REVENGE = 10f;

        public const float SCORE_BY_RAMKILL = 15f;
        public const float SCORE_BY_SNIPERKILL = 5f;

        //Fuel
        public const float MAX_FUEL = 12;
        public const float FUEL_TIME = 600; //10 min
        public const float FUEL_BY_CRYSTAL = 1;
        public const float FUEL_BY_AD = 4;

        /// <summary>
        /// Per-level experience amounts and their running totals, indexed by level. Both always
        /// have the same length because they are allocated and filled together.
        /// </summary>
        private static float[] expToLevelMass;
        private static float[] allExpToLevelMass;

        /// <summary>
        /// Returns the amount for one level step, e.g. 500 for level 2 and 4000 for level 4.
        /// Negative levels are read as level 0.
        /// </summary>
        public static float ExpToLevel(int level)
        {
            if (level < 0) level = 0;

            if (expToLevelMass == null || expToLevelMass.Length <= level)
            {
                // Sized level + 2, so levels 0 and 1 always exist. The table is recomputed from
                // level 0 rather than extended, so a walk up the levels rebuilds it every second
                // step.
                expToLevelMass = new float[level + 2];
                allExpToLevelMass = new float[level + 2];
                CalcExpToLevel();
            }

            return expToLevelMass[level];
        }

        /// <summary>
        /// Same lazy growth as ExpToLevel, but returns the running total through the given level:
        /// 0, 0, 500, 3500 and 7500 for levels 0 to 4.
        /// </summary>
        public static float AllExpToLevel(int level)
        {
            if (level < 0) level = 0;

            if (expToLevelMass == null || expToLevelMass.Length <= level)
            {
                expToLevelMass = new float[level + 2];
                allExpToLevelMass = new float[level + 2];
                CalcExpToLevel();
            }

            return allExpToLevelMass[level];
        }

        public static int LevelToExp(float exp)
        {
            int level = 0;
            float expInCurLevel = AllExpToLevel(0);

            // Stops at the first level whose running total exceeds exp and then steps back one.
            // For exp 600 the totals 0, 0 and 500 pass and 3500 does not, giving level 2. Exp 0
            // gives level 1, and a negative exp leaves the loop at once and returns -1.
            while (expInCurLevel <= exp)
            {
                expInCurLevel = AllExpToLevel(++level);
            }

            level--;
            return level;
        }

        private static void CalcExpToLevel()
        {
            float multiplier = 1f;
            float allExp = 0f;

            for (int lv = 0; lv < expToLevelMass.Length; lv++)
            {
                if (lv <= 1)
                {
                    expToLevelMass[lv] = 0;
                }
                else if (lv == 2)
                {
                    expToLevelMass[lv] = 500f;
                }
                else if (lv == 3)
                {
                    expToLevelMass[lv] = 3000f;
                }
                else
                {
                    // From level 4 on, each step adds 1000 times a multiplier that grows by 10%
                    // per level, giving 4000, 5100 and 6310 for levels 4, 5 and 6.
                    expToLevelMass[lv] = expToLevelMass[lv - 1] + 1000f * multiplier;

                    multiplier *= 1.1f;
                }

                // allExp carries the sum so far, so allExpToLevelMass[lv] already includes the
                // step of level lv itself.
                allExp += expToLevelMass[lv];
                allExpToLevelMass[lv] = allExp;
            }
        }
    }
}
