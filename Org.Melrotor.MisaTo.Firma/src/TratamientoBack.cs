using System.ComponentModel;
namespace Org.Melrotor.MisaTo.Firma
{
	/// <summary>
	/// Runs Inicio(Param) on a BackgroundWorker thread, then passes its return value, or what it
	/// threw, to Retorna.
	/// Completion and progress are raised through the synchronization context of the thread that
	/// called Start, usually the UI thread.
	/// </summary>
	internal class TratamientoBack
	{
		public TratamientoBack(TratamientoBack.InicioTratamiento i, TratamientoBack.RetornaTratamiento r, object p)
		{
			this.BackgroundWorker1 = new BackgroundWorker();
			this.BackgroundWorker1.WorkerReportsProgress = true;
			this.BackgroundWorker1.DoWork += this.BackgroundWorker1_DoWork;
			this.BackgroundWorker1.RunWorkerCompleted += this.BackgroundWorker1_RunWorkerCompleted;
			this.BackgroundWorker1.ProgressChanged += this.BackgroundWorker1_ProgressChanged;
			this.Inicio = i;
			this.Retorna = r;
			this.Param = p;
		}

		public void Start()
		{
			this.BackgroundWorker1.RunWorkerAsync();
		}

		private void BackgroundWorker1_DoWork(object sender, DoWorkEventArgs e)
		{
			this.Result = this.Inicio(this.Param);
		}

		private void BackgroundWorker1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			// If Inicio threw, Retorna gets the exception instead of a result.
			this.Retorna(e.Error != null ? e.Error : this.Result);
		}

		private void BackgroundWorker1_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			this.comunicacion(this.Pass);
		}

		/// <summary>
		/// Only one function and one value are stored. A second Report before the first is handled
		/// replaces both.
		/// </summary>
		public void Report(TratamientoBack.Comunica funcion, object O)
		{
			this.Pass = O;
			this.comunicacion = funcion;
			this.BackgroundWorker1.ReportProgress(0);
		}

		private BackgroundWorker BackgroundWorker1;

		private object Result;

		private TratamientoBack.InicioTratamiento Inicio;

		private TratamientoBack.RetornaTratamiento Retorna;

		private TratamientoBack.Comunica comunicacion;

		private object Param;

		private object Pass;

		public delegate void Comunica(object Objeto);

		public delegate object InicioTratamiento(object Param);

		public delegate void RetornaTratamiento(object Resultado);
	}
}
