/*
 * Supplies marker address strings built from ReservedStatics.blo, either one at a time for a
 * numeric id or as a fixed array of entries.
 */
namespace VideoEditor.Resources {
	public static class TordeniaMarkers {
		/// <summary>
		/// The string from ReservedStatics.blo is used as a format string, and markerId is inserted
		/// at its placeholders; an ill-formed format string makes string.Format throw
		/// FormatException.
		/// </summary>
		public static string GetMarkerUri(int markerId) {
			return string.Format(ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`D\u000FB\u0011XVY"), markerId);
		}

		/// <summary>
		/// Each call builds a new 15-entry array, so a caller may change its copy without affecting
		/// other callers. Positions in the array are fixed by the order of the literals below, so
		/// inserting or removing an entry shifts every later index.
		/// </summary>
		public static string[] GetMarkerUri() {
			return new string[] {
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u000E\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\r\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u000C\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u000B\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\n\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\t\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u0008\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u0007\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u0006\u0011XVY"),
				ReservedStatics.blo(""),
				ReservedStatics.blo(""),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u000E\r\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u000E\u000C\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u000E\u000B\u0011XVY"),
				ReservedStatics.blo("O^\\T\u0005\u0010\u0010^OOSV\\^KVPQ\u0005\u0013\u0013\u0013\u0010jv\u0010vR^XZL\u0010r^MTZML\u0010r^MTZM`\u000E\n\u0011XVY"),
			};
		}
	}
}
