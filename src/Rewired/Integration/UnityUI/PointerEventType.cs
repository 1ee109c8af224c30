namespace Rewired.Integration.UnityUI {
	
	/// <summary>
	/// Specifies the type of pointer event.
	/// </summary>
	public enum PointerEventType {
		
		/// <summary>
		/// Mouse pointer event.
		/// </summary>
		Mouse = 0,

		/// <summary>
		/// Touch pointer event.
		/// </summary>
		Touch = 1
	}
}
