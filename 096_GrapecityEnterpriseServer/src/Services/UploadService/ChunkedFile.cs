/*
 * Receives one uploaded file into a temporary file, either as ordered fixed-size chunks or as a
 * single stream, but not both. The constructor validates the attributes, derives the chunk size
 * and chunk count from the declared length, and creates the empty temp file. AddChunk writes each
 * chunk at its offset and tracks progress in a bit array until every chunk has arrived. Both
 * upload paths set IsUploaded. Dispose deletes the temp file.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading.Tasks;

namespace Grapecity.Enterprise.Server.Services.UploadService
{
    public class ChunkedFile : IDisposable
    {
        /// <summary>
        /// One bit per expected chunk, set once that chunk has been written.
        /// </summary>
        private readonly BitArray _chunks;
        /// <summary>
        /// 2000 * 256 = 512,000 bytes.
        /// </summary>
        private const int MaxChunkSize = 2000 * 256; // 500 KB

        public FileInfo TempFile { get; }
        public FileAttributes Attributes { get; }
        public bool IsUploaded { get; private set; }
        public int ChunkSize { get; }
        public int ChunksReceived { get; private set; }
        public int ExpectedChunks { get { return _chunks?.Length ?? 0; } }

        enum UploadMode
        {
            NotSelected,
            Chunk,
            Stream
        }

        private UploadMode _uploadMode = UploadMode.NotSelected;

        public ChunkedFile(FileAttributes attributes, string filePath)
        {
            if (_uploadMode != UploadMode.NotSelected && _uploadMode != UploadMode.Chunk)
                throw new UploadException("uploadErr_10017");

            if (string.IsNullOrEmpty(filePath))
            {
                throw new UploadException("uploadErr_10018");
            }

            if (attributes == null)
            {
                throw new UploadException("uploadErr_10019")
                    .AddInfo("attributeName", nameof(attributes));
            }

            if (string.IsNullOrEmpty(attributes.Name))
            {
                throw new UploadException("uploadErr_10020");
            }

            if (attributes.Length == 0)
            {
                throw new UploadException("uploadErr_10021");
            }

            Attributes = attributes;
            // A 1,200,000-byte file gets 512,000-byte chunks and ceil(2.34) = 3 chunks, so the
            // last one carries 176,000 bytes. A 1,000-byte file is one chunk of 1,000 bytes.
            ChunkSize = CalculateChunkSize(attributes.Length);
            var chunks = (int)Math.Ceiling((double)attributes.Length / ChunkSize);
            _chunks = new BitArray(chunks);

            // Creates or empties the file now, so the later writes can open it with FileMode.Open.
            File.Create(filePath).Close();
            TempFile = new FileInfo(filePath);
        }

        private static int CalculateChunkSize(long fileSize)
        {
            // Files up to the maximum size become a single chunk equal to their length.
            return fileSize > 2000 * 256 ? MaxChunkSize : (int)fileSize;
        }

        /// <summary>
        /// Add next chunk
        /// Chunk with same index should not be transferred more than once.
        /// Chunks must be transferred in the same order, as they were split,
        /// this is needed for Rar and Zip archive checks while file is uploading
        /// </summary>
        public void AddChunk(int index, byte[] data)
        {
            lock (this) // Chunk adding is sequential.
            {
                if (index < 0 || index >= ExpectedChunks)
                {
                    throw new ChunkedUploadException(nameof(index));
                }

                // Only the final chunk may be short, and strictly shorter than ChunkSize. With 3
                // chunks of 512,000 bytes, chunk 2 may be 176,000 bytes, but chunk 0 or 1 of that
                // size is rejected.
                if (data.Length != ChunkSize)
                {
                    // Last chunk comes in arbitrary size.
                    if (ChunksReceived != ExpectedChunks - 1 || data.Length >= ChunkSize)
                    {
                        throw new ChunkedUploadException($"Expected chunks of size {ChunkSize}, but received {data.Length}");
                    }
                }

                // Enforces strict order: the next accepted index always equals the count received
                // so far.
                if (index != ChunksReceived)
                {
                    throw new ChunkedUploadException(
                        $"Expected chunk with index {ChunksReceived} but received {index}");
                }

                if (_chunks[index])
                {
                    return;
                }

                // Once a stream upload has started, chunk uploads are refused.
                if (_uploadMode != UploadMode.NotSelected && _uploadMode != UploadMode.Chunk)
                {
                    throw new UploadException("uploadErr_10017");
                }

                _uploadMode = UploadMode.Chunk;
                using (var chunkedFileStream = new FileStream(TempFile.FullName, FileMode.Open, FileAccess.Write))
                {
                    // The multiplication is done in long, because index times ChunkSize can pass
                    // int's range in large files, for example 5,000 × 512,000.
                    chunkedFileStream.Position = index * (long)ChunkSize;
                    chunkedFileStream.Write(data, 0, data.Length);
                }

                _chunks[index] = true; // Mark this chunk as received.
                ChunksReceived++;

                if (ChunksReceived == ExpectedChunks)
                {
                    IsUploaded = true;
                }
            }
        }

        /// <summary>
        /// Upload file by stream broken in chunks
        /// </summary>
        public async Task UploadByStream(Stream stream)
        {
            // Streaming is allowed only before any chunk or stream upload has begun.
            if (_uploadMode != UploadMode.NotSelected)
            {
                throw new ChunkedUploadException("File is already being uploaded!");
            }

            _uploadMode = UploadMode.Stream;
            using (var fileStream = new FileStream(TempFile.FullName, FileMode.Open, FileAccess.Write))
            {
                await stream.CopyToAsync(fileStream);
            }
            
            // The stream is copied to its end, and the file is then marked complete without
            // comparing its size to the declared length.
            IsUploaded = true;
        }

        public void Dispose()
        {
            // Removes the temp file if it still exists, so disposing a file twice is harmless.
            if (File.Exists(TempFile.FullName))
            {
                File.Delete(TempFile.FullName);
            }
        }
    }
}
