/*
 * Wraps a named memory-mapped region, so processes that use the same name and size see the same
 * bytes. Init must run before Read or Write. Those methods copy count bytes between the start of
 * the array and the view at the given offset.
 */
using System.IO.MemoryMappedFiles;

namespace RALTEVEX.Utility
{
    /// <summary>
    /// 命名共享内存, ProcessImp 用它在进程间传递启动/运行标志
    /// </summary>
    public class ShareMemery
    {
        private MemoryMappedFile _mappedFile;
        private MemoryMappedViewAccessor _accessor;

        public void Init(string name, int size)
        {
            _mappedFile = MemoryMappedFile.CreateOrOpen(name, size);
            _accessor = _mappedFile.CreateViewAccessor(0, size);
        }

        public void Read(ref byte[] data, int offset, int count)
        {
            _accessor.ReadArray(offset, data, 0, count);
        }

        public void Write(byte[] data, int offset, int count)
        {
            _accessor.WriteArray(offset, data, 0, count);
        }
    }
}
