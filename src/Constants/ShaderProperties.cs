/*
 * Holds shader property names; each must match the name declared in the shader exactly, case
 * included, for a lookup by that name to find it.
 */
namespace Constants
{
	public class ShaderProperties
	{
		public const string COLOR_PROPERTY 				= "_Color";
		public const string ALPHA_PROPERTY 				= "_Alpha";
		public const string FACE_TEXTURE_NAME			= "_FaceTex";
		public const string MAIN_TEXTURE_NAME			= "_MainTex";
		public const string TOON_RAMP_TEXTURE_NAME		= "_Ramp";	
		public const string FACE_ALPH_CUTOFF			= "_FaceCutoff";
		public const string TEAM_COLOR_PROPERTY			= "_TeamColor";
		public const string WEAPON_COLOR_PROPERTY		= "_WeaponColor";
	}
}
