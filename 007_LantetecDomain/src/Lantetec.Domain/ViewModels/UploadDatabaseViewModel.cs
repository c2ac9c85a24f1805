/*
 * Dialog view model that gets a database backup file from a supplied function and uploads it in
 * fixed-size chunks under one generated file name. It tracks progress, then deletes the backup and
 * closes with a success flag. InitializeAsync starts SendDatabase without awaiting it, so the
 * dialog shows while the upload runs. CancelCommand cancels the shared token source, which the
 * chunk loop checks between chunks and which every upload call receives. BackupFunc must be set
 * before initialization, because SendDatabase invokes it to get the backup path.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Alvono.Forms.ViewModels.Base;
using Alvono.Forms;
using Alvono.Forms.Interfaces;
using Alvono.Forms.Localization;
using Alvono.Forms.ViewModels.Modal;
using Lantetec.Domain.Interfaces;
using Lantetec.Domain.Services;

namespace Lantetec.Domain.ViewModels
{
    public class UploadDatabaseViewModel : InputDialogViewModel<bool>
    {
        private readonly IGlobalState _globalState;
        private readonly ILogService _logService;
        private readonly IDialogService _dialogService;
        private readonly BosApiService _bosApiService;
        /// <summary>
        /// Created anew at the start of each SendDatabase run, so CancelCommand before that only
        /// updates Phase.
        /// </summary>
        private CancellationTokenSource _cancellationToken;
        /// <summary>
        /// 20 × 524288 = 10,485,760 bytes per chunk by default.
        /// </summary>
        private int _chunkSize = 20 * 524288;
        private Func<string> _backupFunc;
        private long _chunks;
        private double _dbSize;
        private double _progress;
        private double _progressPercentage;
        private string _phase;
        private string _backup;

        public UploadDatabaseViewModel(IGlobalState globalState,
            ILogService logService,
            IDialogService dialogService,
            ILocalizer localizer,
            BosApiService bosApiService,
            ICommandFactory commandFactory) : base(localizer)
        {
            _globalState = globalState;
            _logService = logService;
            _dialogService = dialogService;
            _bosApiService = bosApiService;
            // Cancellation is cooperative: the running upload receives the token, and the loop
            // stops before the next chunk.
            CancelCommand = commandFactory.CreateCommand<UploadDatabaseViewModel>("CancelUploadDatabase",
                () =>
                {
                    Phase = "Cancelling ...";
                    _cancellationToken?.Cancel();
                });
        }

        /// <summary>
        /// Must return the path of the backup file. That file is deleted after a completed or
        /// cancelled run, but not when an exception occurs.
        /// </summary>
        public Func<string> BackupFunc
        {
            get => _backupFunc;
            set
            {
                if (Equals(BackupFunc, value))
                {
                    return;
                }

                _backupFunc = value;
                RaisePropertyChanged(nameof(BackupFunc));
            }
        }

        /// <summary>
        /// Must be positive, since SendDatabase divides the file length by it.
        /// </summary>
        public int ChunkSize
        {
            get { return _chunkSize; }
            set
            {
                if (_chunkSize == value)
                {
                    return;
                }

                _chunkSize = value;
                RaisePropertyChanged(nameof(ChunkSize));
            }
        }

        public long Chunks
        {
            get { return _chunks; }
            private set
            {
                if (_chunks == value)
                {
                    return;
                }

                _chunks = value;
                RaisePropertyChanged(nameof(Chunks));
            }
        }

        public double ProgressPercentage
        {
            get { return _progressPercentage; }
            private set
            {
                if (_progressPercentage == value)
                {
                    return;
                }

                _progressPercentage = value;
                RaisePropertyChanged(nameof(ProgressPercentage));
            }
        }

        public double DatabaseSize
        {
            get { return _dbSize; }
            private set
            {
                if (_dbSize == value)
                {
                    return;
                }

                _dbSize = value;
                RaisePropertyChanged(nameof(DatabaseSize));
            }
        }

        public double Progress
        {
            get { return _progress; }
            private set
            {
                if (_progress == value)
                {
                    return;
                }

                _progress = value;
                RaisePropertyChanged(nameof(Progress));
            }
        }

        public string Phase
        {
            get { return _phase; }
            private set
            {
                if (string.Equals(_phase, value, StringComparison.Ordinal))
                {
                    return;
                }

                _phase = value;
                RaisePropertyChanged(nameof(Phase));
            }
        }

        public ICommand CancelCommand { get; }

        /// <summary>
        /// SendDatabase is async void, so the returned task completes at once and SendDatabase
        /// handles its own exceptions.
        /// </summary>
        public override Task InitializeAsync()
        {
            SendDatabase();
            return Task.CompletedTask;
        }

        public async void SendDatabase()
        {
            try
            {
                _cancellationToken = new CancellationTokenSource();

                _cancellationToken.Token.ThrowIfCancellationRequested();

                Phase = "Creating backup ...";
                _logService.Information<UploadDatabaseViewModel>("Creating backup database backup");
                _backup = BackupFunc.Invoke();

                Phase = "Sending database ...";
                _logService.Information<UploadDatabaseViewModel>("Sending database");
                // Joins the company id, the device number and the UTC time down to milliseconds,
                // with hh as the 12-hour hour. Every chunk is uploaded under this one name.
                string fileName =
                    $"{_globalState.CompanyId}_{_globalState.DeviceNumber}_{DateTimeOffset.UtcNow:MM_dd_yyyy_hh_mm_ss_fff}.db";
                using (var fileToRead = System.IO.File.OpenRead(_backup))
                {
                    DatabaseSize = fileToRead.Length;
                    _logService.Information<UploadDatabaseViewModel>($"Database size {DatabaseSize}");
                    // Chunks counts whole chunks and reminder holds the leftover bytes. For
                    // example, a 25,000,000-byte file with 10,485,760-byte chunks gives Chunks 2
                    // and reminder 4,028,480.
                    Chunks = Math.DivRem(fileToRead.Length, ChunkSize, out var reminder);
                    _logService.Information<UploadDatabaseViewModel>($"Chunks count {Chunks}");
                    // A file smaller than one chunk, even an empty one, is sent in a single call
                    // of its exact length.
                    if (Chunks <= 0)
                    {
                        _logService.Information<UploadDatabaseViewModel>($"Sending one chunk of size {(int)fileToRead.Length}");
                        await SendChunkAsync(fileName, (int)fileToRead.Length, fileToRead);
                        ProgressPercentage = 100d;
                        Progress = 1d;
                    }
                    else
                    {
                        for (var i = 0; i < Chunks; i++)
                        {
                            if (_cancellationToken.IsCancellationRequested)
                            {
                                break;
                            }

                            _logService.Information<UploadDatabaseViewModel>($"Sending chunk {i} of size {ChunkSize}");
                            await SendChunkAsync(fileName, ChunkSize, fileToRead);
                            // Progress updates from the second chunk on as i / Chunks; with Chunks
                            // 4 it reads 0.25, 0.5 and 0.75.
                            if (i > 0)
                            {
                                Progress = (double)i / Chunks;
                                ProgressPercentage = Progress * 100d;
                            }
                        }

                        // The remainder is read from the stream position right after the last
                        // whole chunk, and sending it sets progress to 100 percent.
                        if (!_cancellationToken.IsCancellationRequested && reminder > 0)
                        {
                            _logService.Information<UploadDatabaseViewModel>($"Sending reminder of size {(int)reminder}");
                            await SendChunkAsync(fileName, (int)reminder, fileToRead);
                            ProgressPercentage = 100d;
                            Progress = 1d;
                        }
                    }
                }

                // Waits one second after the last upload before setting Result and deleting the
                // backup.
                await Task.Delay(1000);

                // True only when no cancellation was requested; a cancelled run still deletes the
                // backup.
                Result = !_cancellationToken.IsCancellationRequested;
                _logService.Information<UploadDatabaseViewModel>($"Deleting backup file.");
                System.IO.File.Delete(_backup);
            }
            catch (Exception ex)
            {
                // Any exception from the backup, file access or upload sets Result false, is
                // logged, and shows a message. The backup file is left in place.
                Result = false;
                _logService.Exception<UploadDatabaseViewModel>(ex);
                await _dialogService.Message("Sending database failed");
            }

            // Result is set on both paths before this cast.
            Close((bool)Result);
        }

        [SuppressMessage("Microsoft.Usage", "CA2202:Do not dispose objects multiple times", Justification = "Reviewed.")]
        private async Task SendChunkAsync(string fileName, int chunkSize, System.IO.FileStream fileStream)
        {
            // Reads chunkSize bytes from the stream's current position, so successive calls walk
            // the file in order. The memory stream wraps the whole buffer.
            byte[] blob = new byte[chunkSize];
            fileStream.Read(blob, 0, chunkSize);
            using (var stream = new System.IO.MemoryStream(blob))
            {
                await _bosApiService.UploadStream(stream, fileName, _cancellationToken.Token);
            }
        }
    }
}
