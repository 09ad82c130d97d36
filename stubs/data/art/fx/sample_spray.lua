-- Stand-in for a game data folder's effect script, for tests and tries: a short spray whose
-- Particle_Fx names sample_trail. Keys come in mixed case and order; absent ones take defaults.
fx = {
	style = "STYLE_SPRAY", properties = {
	property_02 = {name = "Emitter_Offset", type = "VARTYPE_ARRAY_TIMEVECTOR3", value = {entry_01 = {1, 0, 2, 0}, entry_00 = {0, 0.5, 0, -1},},},
	property_00 = {name = "EMITTER_LOOP", type = "VARTYPE_BOOL", value = 1},
	property_01 = {name = "Emitter_Rate", type = "VARTYPE_ARRAY_TIMEFLOAT", value = {0, 10, 1, 25.5},},
	property_03 = {name = "Particle_Dynamics", type = "VARTYPE_INT", value = 2},
	property_04 = {name = "particle_fx", type = "VARTYPE_STRING", value = "sample_trail"},
	},
}
