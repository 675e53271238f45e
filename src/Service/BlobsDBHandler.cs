/*
 * Stores captured frames, face-mask images and audio as blobs in three separate SQLite files, one
 * per data type, and runs queued saves on a thread-pool worker. The constructor builds each file
 * path and creates the tables, so it must run before any save. Callers add DbSaveItem jobs with
 * Enqueue, start the worker with ProcessQueue, then poll FetchResponse with the item's timestamp,
 * which keys the stored result. SaveMediaStream does the actual insert, opening and closing one
 * connection per save, and RegainDBSize compacts all three files.
 */
using TELVAREN.BravaFen.Runner.Service.Components;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TELVAREN.BravaFen.Runner.Utils;
using SQLite;
using System.Threading;

namespace TELVAREN.BravaFen.Runner.Service
{
    public class BlobsDBHandler
    {
        public string DBLocation { get; set; }
        public string FrameDBBlobName { get; set; }
        public string AudioDBBlobName { get; set; }
        public string MaskDBBlobName { get; set; }
        private string frameBlobDbPath { get; set; }
        private string maskBlobDbPath { get; set; }
        private string audioBlobDbPath { get; set; }

        /// <summary>
        /// Pending saves in arrival order. This queue object is also the lock for the responses
        /// dictionary, shared by Enqueue, the worker and FetchResponse.
        /// </summary>
        private Queue<DbSaveItem> _jobs = new Queue<DbSaveItem>();

        public BlobsDBHandler(string _location,
            string _frameblobname,
            string _audioblobname,
            string _maskblobname)
        {
            DBLocation = _location;
            FrameDBBlobName = _frameblobname;
            AudioDBBlobName = _audioblobname;
            MaskDBBlobName = _maskblobname;

            // Joins folder and file name with a backslash, so a location of Data and a name of
            // f.db gives Data\f.db.
            frameBlobDbPath = string.Format("{0}\\{1}", DBLocation, FrameDBBlobName);
            audioBlobDbPath = string.Format("{0}\\{1}", DBLocation, AudioDBBlobName);
            maskBlobDbPath = string.Format("{0}\\{1}", DBLocation, MaskDBBlobName);

            // CreateTable only adds the table when the file lacks it, so building a handler again
            // over the same files keeps existing rows. Frames and masks share the BlobMediaStorage
            // layout but live in different files.
            using (var db = new SQLiteConnection(frameBlobDbPath, true))
            {
                db.CreateTable<BlobMediaStorage>();
            }
            using (var db = new SQLiteConnection(audioBlobDbPath, true))
            {
                db.CreateTable<BlobAudioStorage>();
            }
            using (var db = new SQLiteConnection(maskBlobDbPath, true))
            {
                db.CreateTable<BlobMediaStorage>();
            }
        }

        /// <summary>
        /// Runs VACUUM on each file in turn, rebuilding it so space left by deleted rows goes back
        /// to the file system. Exceptions are not caught here.
        /// </summary>
        public void RegainDBSize()
        {
            using (var db = new SQLiteConnection(frameBlobDbPath, true) )
            {
                db.Execute("vacuum");

            }
            using (var db = new SQLiteConnection(audioBlobDbPath, true))
            {
                db.Execute("vacuum");

            }
            using (var db = new SQLiteConnection(maskBlobDbPath, true))
            {
                db.Execute("vacuum");

            }
        }
        

        public event EventHandler<DbSaveItem> DoneEvt;

        public bool IsProcessing { get; set; }
        /// <summary>
        /// True while at least one job waits; an item the worker has already dequeued no longer
        /// counts.
        /// </summary>
        public bool IsActiveJob
        {
            get
            {
                return _jobs != null && _jobs.Count > 0;
            }
            private set { }
        }

        public int NoOfJobs
        {
            get
            {
                return _jobs.Count;
            }
        }


        public void Enqueue(DbSaveItem job)
        {
            lock (_jobs)
            {
                _jobs.Enqueue(job);
            }
        }

        /// <summary>
        /// Set before a work item is queued and cleared by the worker only when it finds the queue
        /// empty, so further ProcessQueue calls while it runs start no second worker; jobs enqueued
        /// meanwhile are picked up by the running loop.
        /// </summary>
        bool _delegateQueuedOrRunning = false;
        public void ProcessQueue()
        {
            if (!_delegateQueuedOrRunning)
            {
                _delegateQueuedOrRunning = true;
                ThreadPool.UnsafeQueueUserWorkItem(ProcessQueuedItems, null);
            }
        }

        private Dictionary<long, SaveMediaResponse> responses = new Dictionary<long, SaveMediaResponse>();
        /// <summary>
        /// Drains the queue one item at a time until it is empty or IsProcessing turns false. The
        /// save runs while the lock is held, so Enqueue and FetchResponse wait for the current
        /// insert. Two items with the same timestamp leave only the later result.
        /// </summary>
        private async void ProcessQueuedItems(object ignored)
        {
            Console.WriteLine("Processing Queued items");
            IsProcessing = true;
            while (IsProcessing)
            {
                SaveMediaResponse res = new SaveMediaResponse() {
                    success = false,
                    errorMsg = ""
                };

                lock (_jobs)
                {
                    Console.WriteLine("Jobs count:{0}",_jobs.Count);
                    // A job enqueued after this check and the lock's release needs another
                    // ProcessQueue call, which then finds the flag cleared.
                    if (_jobs.Count == 0)
                    {
                        _delegateQueuedOrRunning = false;
                        IsProcessing = false;
                        break;
                    }

                    DbSaveItem itm = _jobs.Dequeue();
                    res =SaveMediaStream(itm.sessionId, itm.stream, itm.timestamp, itm.type);
                    responses[itm.timestamp] = res;
                }
            }
        }

        /// <summary>
        /// A missing timestamp gives a failure result instead of an exception, including when the
        /// save has not run yet. The worker writes the results under the queue's lock, so they are
        /// read under it too.
        /// </summary>
        public SaveMediaResponse FetchResponse(long timestamp)
        {
            lock (_jobs)
            {
                if(responses.ContainsKey(timestamp))
                {
                    return responses[timestamp];
                }
            }
            return new SaveMediaResponse() { success=false,errorMsg = "Result not created"};
        }


        public SaveMediaResponse SaveMediaStream(string sessionId,Stream stream, long timestamp, DB_DATA_TYPE type)
        {
            
            try
            {
                SaveMediaResponse res = new SaveMediaResponse() { success = false, errorMsg = "" };

                // A null or empty stream fails with "stream null!" before any file is opened.
                // Length on a stream that cannot seek throws NotSupportedException, which the
                // catch turns into a failure response.
                if (stream == null || stream.Length <= 0)
                {
                    res.errorMsg = "stream null!";
                    return res;
                }


                // Rewinds so bytes already passed by the writer are included; the whole stream is
                // read into one array.
                stream.Seek(0, SeekOrigin.Begin);
                byte[] blob = (new BinaryReader(stream)).ReadBytes((int)stream.Length);

                int noOfRowsAdded = 0;

                // A type outside these three cases leaves noOfRowsAdded at 0 and ends in the
                // could-not-insert response.
                switch (type)
                {
                    case DB_DATA_TYPE.TYPE_AUDIO:
                        using (var db = new SQLiteConnection(audioBlobDbPath, true))
                        {
                            db.BeginTransaction();
                            // SamplingRate is stored as 44100 for every audio blob; the stream is
                            // not inspected for it.
                            BlobAudioStorage blobStorage = new BlobAudioStorage()
                            {
                                Timestamp = timestamp,
                                SessionId = sessionId,
                                AudioBlob = blob,
                                SamplingRate = 44100
                            };
                            noOfRowsAdded = db.Insert(blobStorage);
                            db.Commit();
                        }
                        break;
                    case DB_DATA_TYPE.TYPE_IMAGE:
                        using (var db = new SQLiteConnection(frameBlobDbPath, true))
                        {
                            db.BeginTransaction();
                            BlobMediaStorage blobStorage = new BlobMediaStorage()
                            {
                                Timestamp = timestamp,
                                SessionId = sessionId,
                                ImageBlob = blob
                            };
                            noOfRowsAdded = db.Insert(blobStorage);
                            db.Commit();
                        }
                        break;
                    case DB_DATA_TYPE.TYPE_MASK_IMAGE:
                        using (var db = new SQLiteConnection(maskBlobDbPath, true))
                        {
                            db.BeginTransaction();
                            BlobMediaStorage blobStorage = new BlobMediaStorage()
                            {
                                Timestamp = timestamp,
                                SessionId = sessionId,
                                ImageBlob = blob
                            };
                            noOfRowsAdded = db.Insert(blobStorage);
                            db.Commit();
                        }
                        break;
                }

                

                


                
                // Insert returns the number of rows added, so one row gives success and zero gives
                // failure.
                return (noOfRowsAdded > 0) ?new SaveMediaResponse() { success = true,errorMsg = "DBHandler Inserted succesfully"}: new SaveMediaResponse() { success = false, errorMsg = "DBHandler Could not insert" };
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception:" + ex.Message);
                Console.WriteLine(ex.StackTrace);
                

                // Every exception, including stream read errors, gets the same SQlite prefix and
                // is not rethrown.
                return new SaveMediaResponse() { success = false, errorMsg = "Caught SQlite exception:" + ex.Message };
            }
            
        }
        

    }
}
