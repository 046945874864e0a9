/*
 * Groups gameplay tuning values (friction, speeds, blast radii, rounds, bonus timing and size,
 * points, combo and life values) as const fields, which the compiler copies into every place that
 * uses them.
 */
using UnityEngine;

public class Constants
{
	public const float COEFF_FRICTION = 10f;
	public const float COEFF_FROTTEMENTS = 0f;
	public const float MIN_VITESSE = 2f;
	public const float RADIUS_STEP = .01f;
	public const float BOMB_RADIUS = 12f;
	public const float RETARD_RADIUS_INCREASE = 2f;
	public const float LAUNCH_SPEED = 30f;
	public const int NB_ROUNDS_TO_WIN = 3;
	public const float BONUS_LENGTH = 8f;
	public const int ALL_BONUS_POINTS = 7;
	public const int NB_PTS_COMBO = 5;
	public const int ARCADE_NB_VIES = 3;
	public const int LIFE_POINTS = 10;
	public const float BONUS_SIZE = 4.361f;
}
