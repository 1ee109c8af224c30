namespace Sigh
{
	public static class StringExtensions
	{
		/// <summary>
		/// Every occurrence of oldValue replaced by newValue.
		/// </summary>
		public static string ReplaceAll(this string self, string oldValue, string newValue)
		{
			return self.Replace(oldValue, newValue);
		}
	}
}
