/*
 * Runs PesagensUploader.ProcessaPesagens in the background on a System.Threading.Timer. The first
 * run is 10 seconds after Inicializa and later runs come every 15 minutes. A new PesagensUploader
 * is created on each initialization and published on DataLinkProxy.PesagensUploader. Calling
 * Inicializa again disposes the previous timer first, so only one schedule stays active.
 */
using DataTransfer.DTO;
using Domain.interfaces;
using GRDataLink;
using Microsoft.Win32;
using Presentation.Infra.Registry;
using System;
using System.Security.Permissions;
using System.Threading;
using WebserviceClients;
using WebserviceClients.Rest;


namespace GerenteRuralOffLine.Service
{
    public class TarefasAgendadasService
    {
        /// <summary>
        /// Static so the timer stays referenced and keeps firing, because a System.Threading.Timer
        /// with no live reference can be garbage collected.
        /// </summary>
        private static Timer timerPesagensUploader;
        private static TimerCallback callbackPesagensUploader;

        public static void Inicializa()
        {
            inicializaPesagensUploader();
        }

        #region Pesagens

        private static void inicializaPesagensUploader()
        {
            // Re-initialization (for example after a second login) stops the old schedule before
            // replacing it.
            if (timerPesagensUploader != null)
                timerPesagensUploader.Dispose();

            DataLinkProxy.PesagensUploader = new PesagensUploader();
            var period = new TimeSpan(0, 15, 0);
            var dueTime = new TimeSpan(0, 0, 10);

            callbackPesagensUploader = DataLinkProxy.PesagensUploader.ProcessaPesagens;
            timerPesagensUploader = new Timer(callbackPesagensUploader, null, dueTime, period);
        }

        #endregion Pesagens
    }
}
