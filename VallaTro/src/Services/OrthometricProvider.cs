/*
 * Wraps one GeoidMain and the BRIRARIAFiles model store: models are checked, downloaded or deleted
 * (the last two on the thread pool), SetModel loads one from its folder, and corrections are read
 * at string coordinates.
 */
using Briraria.Orthometric;
using System.Threading.Tasks;

namespace VallaTro.Services
{
	public class OrthometricProvider
	{
		private GeoidMain _main;

		public OrthometricProvider()
		{
			_main = new GeoidMain();
		}

		public bool IsModelDownloaded(string modelName)
		{
			return BRIRARIAFiles.DoesModelExist(modelName);
		}

		public Task DownloadModel(string modelName)
		{
			return Task.Run(() =>
			{
				BRIRARIAFiles.Download(modelName);
			});
		}

		public Task DeleteModel(string modelName)
		{ 
			return Task.Run(() =>
			{
				BRIRARIAFiles.Delete(modelName);
			});
		}

		public bool SetModel(string newModelName)
		{
			return _main.Initialize(BRIRARIAFiles.GetFolderPath(newModelName), newModelName);
		}

		public float GetOrthometricCorrection(string latitude, string longitude)
		{
			var correction = 0f;
			// Returned as 0 unless GetCorrection writes through the ref.
			_main.GetCorrection(latitude, longitude, ref correction);

			return correction;
		}
	}
}
