namespace Quasaren.Common.Base.NFile
{
	using System.IO;
	using System.Runtime.Serialization.Formatters.Binary;

	public static class ObjectComparer
	{
		/// <summary>
		/// Method takes two lists and compares data in current list against data in orginal list
		/// </summary>
		/// <typeparam name="T"></typeparam>
		/// <param name="OrginalList">Orginal list with current data</param>
		/// <param name="CurrentList">Current list with new data</param>
		/// <returns>If current data is diffrent then orginal data method returns true</returns>
		public static bool CurrentListIsDifferentThenOrginal<T>(T OrginalList, T CurrentList)
			where T : System.Collections.IList
		{
			//Vars
			BinaryFormatter bf;
			byte[] orginalDataBytes;
			byte[] currentDataBytes;

			//Using blocks for memory streams
			using (MemoryStream orginalDataMemoryStream = new MemoryStream())
			using (MemoryStream currentDataMemoryStream = new MemoryStream())
			{
				//If the structure are the same only then compare them
				try
				{
					// A change in count is reported as different without serializing anything.
					if (CurrentList.Count == OrginalList.Count)
					{
						orginalDataBytes = null;
						currentDataBytes = null;
						bf = new BinaryFormatter();

						//One by one chceck all element in the lists
						for (int i = 0; i < OrginalList.Count; i++)
						{
							// Both streams keep growing across iterations and ToArray returns
							// everything written so far, so each pass compares the whole prefix,
							// not just element i.
							bf.Serialize(orginalDataMemoryStream, CurrentList[i]);
							bf.Serialize(currentDataMemoryStream, OrginalList[i]);
							orginalDataBytes = orginalDataMemoryStream.ToArray();
							currentDataBytes = currentDataMemoryStream.ToArray();
							if (orginalDataBytes.Length == currentDataBytes.Length)
							{
								for (int j = 0; j < orginalDataBytes.Length; j++)
								{
									if (orginalDataBytes[j] != currentDataBytes[j])
									{
										return true;
									}
								}
							}
							else
							{
								return true;
							}
						}
					}
					else
					{
						return true;
					}
				}
				catch
				{
					return true;
				}

				//Return false if the two lists are the same
				return false;
			}
		}

		/// <summary>
		/// Same byte comparison as the list version for a single object; an exception also counts
		/// as different.
		/// </summary>
		public static bool CurrentObjectIsDifferentThenOrginal<T>(T Orginal, T Current)
		{
			//Vars
			BinaryFormatter bf;
			byte[] orginalDataBytes;
			byte[] currentDataBytes;

			//Using blocks for memory streams
			using (MemoryStream orginalDataMemoryStream = new MemoryStream())
			using (MemoryStream currentDataMemoryStream = new MemoryStream())
			{
				//Try to serialize and return true (for case where can't serialize the objects)
				try
				{
					orginalDataBytes = null;
					currentDataBytes = null;
					bf = new BinaryFormatter();

					bf.Serialize(currentDataMemoryStream, Current);
					bf.Serialize(orginalDataMemoryStream, Orginal);
					orginalDataBytes = orginalDataMemoryStream.ToArray();
					currentDataBytes = currentDataMemoryStream.ToArray();
					if (orginalDataBytes.Length == currentDataBytes.Length)
					{
						for (int i = 0; i < orginalDataBytes.Length; i++)
						{
							if (orginalDataBytes[i] != currentDataBytes[i])
							{
								return true;
							}
						}
					}
					else
					{
						return true;
					}
				}
				catch
				{
					return true;
				}
				return false;
			}
		}
	}
}
