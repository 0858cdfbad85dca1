/*
 * Downloads a URL to a file in 8192-byte chunks and reports progress and completion through
 * events. Progress goes out every tenth chunk together with the Content-Length total. Each attempt
 * ends with exactly one DownloadComplete call: Cancelled is true after CancelDownload, the Error
 * is set for any other failure, and both are empty on success. While reading, a background
 * watchdog closes the response stream if no chunk arrives within the timeout.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Aura.CORE
{
    public class HttpDownloader
    {
        /// <summary>
        /// One token source covers the instance, and CancelDownload signals it; the read loop
        /// checks it before each chunk.
        /// </summary>
        CancellationTokenSource _cts = new CancellationTokenSource();

        /// <summary>
        /// Arguments are (bytes written so far, Content-Length); the sender is always null.
        /// </summary>
        public event EventHandler<(long progressBytes, long totalBytes)> ProgressChanged;

        public event EventHandler<AsyncCompletedEventArgs> DownloadComplete;

        public async Task DownloadFileAsync(string uri, string outputPath, int timeOut = 10000)
        {
            try
            {
                var ct = _cts.Token;
                using (var httpClient = new HttpClient())
                {
                    using (var response = httpClient.GetAsync(new Uri(uri), HttpCompletionOption.ResponseHeadersRead).Result)
                    {
                        // A non-success status throws HttpRequestException, which is reported
                        // through DownloadComplete with Cancelled false.
                        response.EnsureSuccessStatusCode();

                        // Content-Length is required because each progress report uses it as the
                        // total; without it a bare Exception is reported as a failure.
                        if (!response.Content.Headers.ContentLength.HasValue)
                            throw new Exception();

                        using (var contentStream = await response.Content.ReadAsStreamAsync())
                        {
                            using (var fileStream = new FileStream(outputPath, FileMode.Create,
                                FileAccess.Write, FileShare.None, 8192, true))
                            {
                                long totalRead = 0;
                                long totalReads = 0;
                                var buffer = new byte[8192];
                                bool isMoreToRead = true;
                                // timeOut (milliseconds, 10000 by default) is used as the stream's
                                // read timeout when supported, and also as the watchdog's idle
                                // limit.
                                if (contentStream.CanTimeout) contentStream.ReadTimeout = timeOut;
                                var timer = new Stopwatch();
                                timer.Start();
                                // Watchdog: the Stopwatch is restarted after every completed read,
                                // and the background task polls it every 100 ms. Once more than
                                // timeOut ms pass with no read, ctsRead is cancelled and its
                                // callback closes contentStream to end a stalled ReadAsync.
                                var ctsRead = new CancellationTokenSource();
                                ctsRead.Token.Register(() => contentStream.Close());
                                Task.Run(async () =>
                                {
                                    do
                                    {
                                        await Task.Delay(100);
                                    } while (timer.ElapsedMilliseconds <= timeOut);

                                    ctsRead.Cancel();
                                });
                                do
                                {
                                    // After CancelDownload this throws OperationCanceledException,
                                    // which is reported with Cancelled true.
                                    ct.ThrowIfCancellationRequested();
                                    int read = await contentStream.ReadAsync(buffer, 0, buffer.Length);
                                    timer.Restart();

                                    // A read of 0 bytes marks the end of the body and ends the
                                    // loop.
                                    if (read == 0)
                                    {
                                        isMoreToRead = false;
                                    }
                                    else
                                    {
                                        await fileStream.WriteAsync(buffer, 0, read);

                                        totalRead += read;
                                        totalReads += 1;

                                        // Reporting every tenth chunk means at most 10 × 8192 =
                                        // 81920 bytes between reports; a final partial batch is
                                        // not reported.
                                        if (totalReads % 10 == 0)
                                            ProgressChanged?.Invoke(null, (totalRead, response.Content.Headers.ContentLength.Value));
                                    }
                                }
                                while (isMoreToRead);
                            }
                        }
                    }
                }
            }
            catch (OperationCanceledException e)
            {
                DownloadComplete.Invoke(this, new AsyncCompletedEventArgs(e, true, null));
                return;
            }
            catch(Exception e)
            {
                DownloadComplete.Invoke(this, new AsyncCompletedEventArgs(e, false, null));
                return;
            }

            // Reached only when the loop ended normally; a null Error with Cancelled false marks
            // success.
            DownloadComplete.Invoke(this, new AsyncCompletedEventArgs(null, false, null));
        }

        public void CancelDownload()
        {
            _cts.Cancel();
        }
    }
}
