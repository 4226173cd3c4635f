/*
 * An in-memory pipe: one thread writes byte chunks and another reads them in order through an
 * ordinary forward-only stream, blocking while nothing is queued. Write copies each chunk into a
 * BlockingCollection and signals an AutoResetEvent. Read takes one chunk at a time, serves it
 * across as many calls as needed, and waits on the event while the queue is empty. CompleteWrite
 * marks the end, so a waiting reader wakes and returns 0 once the queue is drained; Dispose then
 * closes the stream after readers leave.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Threading;

namespace PetDesktopApp.Helper
{
    public class ConcurrentReadWriteStream : Stream
    {
        private BlockingCollection<byte[]> _dataBlocks = new BlockingCollection<byte[]>();
        private byte[] _currentBuffer;
        private int _currentBufferReadPos;
        private long _totalReadCount;

        private AutoResetEvent _dataAvailableEvent = new AutoResetEvent(false);

        private int _isReading;
        private bool _isClosed;
        private bool _isWriteCompleted;

        public override bool CanRead => true;

        public override bool CanSeek => false;

        public override bool CanWrite => throw new NotImplementedException();

        /// <summary>
        /// Counts bytes handed out by Read, not bytes written.
        /// </summary>
        public override long Length => _totalReadCount;

        public override long Position { get => throw new NotImplementedException();  set => throw new NotImplementedException(); }

        public override void Flush()
        {
            
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            throw new NotImplementedException();
        }

        public override void SetLength(long value)
        {
            throw new NotImplementedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            try
            {
                // Counts the readers currently inside Read, so that Dispose can wait for them
                // before freeing the queue and the event.
                Interlocked.Add(ref _isReading, 1);
                if (_currentBuffer == null)
                {
                    // 尝试从BlockingCollection中获取下一个数据块
                    while (!_isClosed && !_dataBlocks.TryTake(out _currentBuffer))
                    {
                        //判断是否写入完成
                        if (_isWriteCompleted)
                        {
                            // Leaves the wait loop once writing is complete and the queue is
                            // empty. An event set before WaitOne stays signalled, so a chunk added
                            // between TryTake and WaitOne cannot leave the reader stuck.
                            break;
                        }
                        // 等待数据添加到_dataBlocks中
                        _dataAvailableEvent.WaitOne();
                    }
                }
                if (_currentBuffer == null || _isClosed)
                {
                    //流已被标记完成且没有数据了
                    //标记流已读完
                    return 0;
                }
                //获取从指定偏移量读取的数据
                int bytesToRead = Math.Min(count, _currentBuffer.Length - _currentBufferReadPos);
                // A read never spans chunks. For example, after a 10-byte write, reads of 4 return
                // 4, then 4, then 2, even if more chunks are queued behind it.
                Array.Copy(_currentBuffer, _currentBufferReadPos, buffer, offset, bytesToRead);
                _currentBufferReadPos += bytesToRead;

                if (_currentBufferReadPos == _currentBuffer.Length)
                {
                    // 当前数据块已读完，准备读取下一个数据块
                    _currentBuffer = null;
                    _currentBufferReadPos = 0;
                }
                _totalReadCount += bytesToRead;
                return bytesToRead;
            }
            finally
            {
                Interlocked.Add(ref _isReading, -1);
            }
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (_isWriteCompleted)
            {
                throw new Exception("CompleteWrite之后不允许写入");
            }
            // Writes after CompleteWrite are rejected. A zero-length write queues nothing, because
            // an empty chunk would make Read return 0 and look like the end of the stream.
            if (count == 0)
            {
                return;
            }
            byte[] writtenData = new byte[count];
            Array.Copy(buffer, offset, writtenData, 0, count);
            _dataBlocks.Add(writtenData);
            _dataAvailableEvent.Set(); // 通知读取线程数据可用
        }

        /// <summary>
        /// 标记数据写入完成
        /// </summary>
        public void CompleteWrite() {
            _isWriteCompleted = true;
            _dataAvailableEvent?.Set();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                CompleteWrite();
                //等待所有读线程处理对象，需设置最大时间，否则线程会卡死
                SpinWait.SpinUntil(() => _isReading == 0, TimeSpan.FromSeconds(5));
                    
                _isClosed = true;
                _dataBlocks.Dispose();
                _dataAvailableEvent?.Dispose();
                _dataAvailableEvent = null;
            }
            base.Dispose(disposing);
        }
    }
}
