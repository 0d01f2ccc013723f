/*
 * Event arguments for file transfers and deletions: a size reply tied to a sequence id, a chunk of
 * stream data with its offset inside the total size, and a category and item id pair for a removed
 * item. Each is read-only once built.
 */
using System;

namespace nornevel {
    public class FileInformationResponseArgs : EventArgs {
		public FileInformationResponseArgs(int seqId, int size) {
			SeqId = seqId;
			Size  = size;

		}
		public int SeqId { get; private set; }
		public int Size { get; private set; }

	}

    public class StreamDataArgs : EventArgs {
		public StreamDataArgs(int seqId, int offset, int totalSize, byte[] data) {
			SeqId     = seqId;
			Offset    = offset;
			TotalSize = totalSize;
			Data      = data;
		}

		public int SeqId { get; private set; }
		public int Offset { get; private set; }
		public int TotalSize { get; private set; }
		public byte[] Data { get; private set; }
	}

    public class ItemDeletedArgs : EventArgs {
        public ItemDeletedArgs(int categoryId, int itemId) {
            CategoryId = categoryId;
            ItemId = itemId;
        }

        public int CategoryId { get; private set; }
        public int ItemId { get; private set; }
    }
}
