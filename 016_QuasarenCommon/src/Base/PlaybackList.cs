using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Quasaren.Common.Interfaces;
using Quasaren.Common.Interfaces.Devices;

namespace Quasaren.Common.Base
{
	/// <summary>
	/// Shares virtual cameras among users with a reference count per entry. An entry is released
	/// and removed when its count drops below one.
	/// </summary>
	public class PlaybackList : IEnumerable<IVirtualCamera>
	{
		/// <summary>
		/// Builds a new list on every call.
		/// </summary>
		public List<IVirtualCamera> List
		{
			get
			{
				List<IVirtualCamera> list = new List<IVirtualCamera>();
				lock (this) // lock при обращении к контейнеру
				{
					foreach (VirtualCam vcam in this.list)
					{
						list.Add(vcam.camera);
					}
				}
				return list;
			}
		}
		private List<VirtualCam> list = new List<VirtualCam>();
		public PlaybackList() { }
		public void DestroyVirtualCamera(IRecorder rec)
		{
			lock (this) // lock при обращении к контейнеру
			{
				// Entries stay in the list after their camera is destroyed.
				foreach (VirtualCam vcam in list)
					if (vcam.camera.Record == rec)
						vcam.camera.DestroyVirtualCamera(rec);
			}
		}
		public void ReleaseAllVirtualCamera()
		{
			lock (this) // lock при обращении к контейнеру
			{
				// Releases every camera whatever its reference count.
				foreach (VirtualCam vcam in list)
					vcam.camera.Release();
				list.Clear();
			}
		}
		/// <summary>
		/// Returns the remaining reference count (0 once released), or -1 for null or an unknown
		/// camera.
		/// </summary>
		public int ReleaseVirtualCamera(IVirtualCamera cam)
		{
			if (cam == null)
				return -1;

			lock (this) // lock при обращении к контейнеру
			{
				VirtualCam vcam = list.FirstOrDefault(vc => vc.camera == cam);
				if (vcam != null)
				{
					vcam.references--;
					if (vcam.references < 1)
					{
						vcam.camera.Release();
						list.Remove(vcam);
					}
					return vcam.references;
				}
			}
			return -1;
		}
		/// <summary>
		/// Возвращает виртуальную камеру связанную с фактической камерой.
		/// Если виртуальная камера с такой камерой не найдена, возвращается null.
		/// </summary>
		/// <param name="cam">фактическая камера для виртуальной</param>
		/// <param name="checkMaxChannels">проверка возможности продолжать просмотр архива в камере</param>
		/// <returns>виртуальная камера</returns>
		public IVirtualCamera GetVirtualCamera(ICamera cam, bool checkMaxChannels)
		{
			// если проверка на возможность плейбека не прошла,возвращаем null
			if (checkMaxChannels)
				if (cam is ILimitedPlayback)
					if (cam.Device is IMaxPlayback)
					{
						var device = (IMaxPlayback)cam.Device;
						if (!device.CanPlaybackNextCamera)
							return null;
					}
			// поиск
			if (cam == null)
				return null;

			lock (this) // lock при обращении к контейнеру
			{
				VirtualCam vcam = list.FirstOrDefault(vc => vc.camera.BaseCamera == cam);
				if (vcam != null)
				{
					vcam.references++;
					return vcam.camera;
				}
			}
			return null;
		}

		/// <summary>
		/// проверка на наличие объекта VirtualCamera
		/// </summary>
		/// <param name="vcam">объект для которого</param>
		/// <returns>результат поиска объекта</returns>
		public bool Exist(IVirtualCamera vcam)
		{
			lock (this) // lock при обращении к контейнеру
			{
				VirtualCam vc = list.FirstOrDefault(vca => vca.camera == vcam);
				if (vc != null)
					return true;
			}
			return false;
		}
		public void AddVirtualCamera(IVirtualCamera vcam)
		{
			if (vcam != null)
				lock (this) // lock при обращении к контейнеру
					list.Add(new VirtualCam(vcam));
		}

		#region IEnumerable<IVirtualCamera> Members
		public int Count { get { return list.Count; } }
		public IEnumerator<IVirtualCamera> GetEnumerator()
		{
			// Copies the cameras under the lock, so enumeration does not hold the lock and is
			// unaffected by later changes.
			List<IVirtualCamera> vcams = new List<IVirtualCamera>();
			lock (this) // lock при обращении к контейнеру
			{
				foreach (VirtualCam vcam in list)
					vcams.Add(vcam.camera);
			}
			return vcams.GetEnumerator();
		}
		#endregion

		#region IEnumerable Members
		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
		#endregion

		/// <summary>
		/// Returns the least value among cameras
		/// </summary>
		/// <param name="field">Playback setup field to compare</param>
		/// <returns>Int POD for required field</returns>
		public int GetLeastValueOfPlaybackSetupField(PlaybackSetupField field)
		{
			// Stays int.MaxValue when there are no cameras or the field is not handled below.
			int result = int.MaxValue;

			foreach (IVirtualCamera cam in Root.PlaybackContainer.List)
			{
				if (field == PlaybackSetupField.MaxSpeed)
				{
					if (cam.PlaybackConfig.MaxSpeed < result)
						result = cam.PlaybackConfig.MaxSpeed;
				}
				else if (field == PlaybackSetupField.FullStreamForSpeed)
				{
					if (cam.PlaybackConfig.FullStreamForSpeed < result)
						result = cam.PlaybackConfig.FullStreamForSpeed;
				}
				else if (field == PlaybackSetupField.FullStreamForCount)
				{
					if (cam.PlaybackConfig.FullStreamForCount < result)
						result = cam.PlaybackConfig.FullStreamForCount;
				}
				else if (field == PlaybackSetupField.MaxCountForFastPlayback)
				{
					if (cam.PlaybackConfig.MaxCountForFastPlayback < result)
						result = cam.PlaybackConfig.MaxCountForFastPlayback;
				}
				else if (field == PlaybackSetupField.MaxPlaybackCount)
				{
					if (cam.PlaybackConfig.MaxPlaybackCount < result)
						result = cam.PlaybackConfig.MaxPlaybackCount;
				}
			}

			return result;
		}

		/// <summary>
		/// Returns speeds that are common for all cameras in cache
		/// </summary>
		/// <returns></returns>
		public double[] GetCommonSpeeds()
		{
			// A speed missing from several cameras is queued several times. Removing an already
			// removed value does nothing.
			List<double> speedsToRemove = new List<double>();
			foreach (double s in PlaybackSetup.CONFIG.AvailableSpeeds)
			{
				foreach (IVirtualCamera cam in Root.PlaybackContainer.List)
				{
					if (!cam.PlaybackConfig.AvailableSpeeds.Contains(s))
						speedsToRemove.Add(s);
				}
			}

			// Keeps the configured order. With no cameras, all configured speeds are returned.
			List<double> commonSpeeds = PlaybackSetup.CONFIG.AvailableSpeeds.ToList();
			foreach (double s in speedsToRemove)
			{
				commonSpeeds.Remove(s);
			}

			return commonSpeeds.ToArray();
		}

		private class VirtualCam
		{
			public IVirtualCamera camera;
			public int references;

			public VirtualCam(IVirtualCamera cam)
			{
				camera = cam;
				references = 1;
			}
		}
	}
}
