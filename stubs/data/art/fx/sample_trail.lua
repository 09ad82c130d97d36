-- Stand-in for a game data folder's effect script, for tests and tries: a short trail whose
-- texture is the blank placeholder beside it; absent keys take defaults.
fx = {
	style = "STYLE_TRAIL", properties = {
	property_00 = {name = "Length", type = "VARTYPE_FLOAT", value = 0.25},
	property_01 = {name = "Blending", type = "VARTYPE_INT", value = 4},
	property_02 = {name = "Texture", type = "VARTYPE_STRING", value = "DATA:art/fx/placeholder.tga"},
	property_03 = {name = "ColourHead", type = "VARTYPE_COLOUR", value = {1, 0.5, 0, 1},},
	property_04 = {name = "Billboard", type = "VARTYPE_BOOL", value = 1},
	},
}
