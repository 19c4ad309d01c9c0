/*
 * Sorts traversal nodes into lists keyed by their exact render mode, so that a render pass can
 * later fetch all nodes whose mode flags match a filter. Add and Remove use a node's current
 * RenderState.RenderMode to pick its bucket, while Count and Contains scan every bucket.
 */
namespace Pridaren.Dom.Rendering {
  using System.Collections.Generic;
  using Pridaren.Graphics;
  
  
  public class RenderGatherer : Pridaren.Dom.Rendering.IRenderGatherer {
    
    /// <summary>
    /// One list per distinct RenderMode value, created the first time that value is requested.
    /// </summary>
    private System.Collections.Generic.Dictionary<Pridaren.Graphics.RenderMode, System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode>> m_buckets = new System.Collections.Generic.Dictionary<Pridaren.Graphics.RenderMode, System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode>>();
    
    public void Add(Pridaren.Dom.Rendering.TraverseNode node) {
      // A node must keep the same render mode between Add and Remove, or Remove will look in a
      // different bucket.
      System.Collections.Generic.ICollection<Pridaren.Dom.Rendering.TraverseNode> collection = this.GetExactBucket(node.RenderState.RenderMode);
      collection.Add(node);
    }
    
    public void Clear() {
      // Drops the buckets themselves, so lists handed out earlier by GetExactBucket are no longer
      // filled or read by this gatherer.
      this.m_buckets.Clear();
    }
    
    public int Count {
      get {
        int count = 0;
        // Empty buckets left behind by lookups add zero.
        foreach (System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> nodes in this.m_buckets.Values) {
          count += nodes.Count;
        }
        return count;
      }
    }
    
    public bool Contains(Pridaren.Dom.Rendering.TraverseNode item) {
      foreach (System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> nodes in this.m_buckets.Values) {
        if (nodes.Contains(item)) {
          return true;
        }
      }
      return false;
    }
    
    public bool Remove(Pridaren.Dom.Rendering.TraverseNode item) {
      // Removes only the first equal entry, and only from the bucket for the node's current mode.
      System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> exactBuckets = this.GetExactBucket(item.RenderState.RenderMode);
      return ((null != exactBuckets) 
                  && exactBuckets.Remove(item));
    }
    
    public System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> GetExactBucket(Pridaren.Graphics.RenderMode exactRenderFlags) {
      System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> result;
      // Looking up an absent mode adds an empty bucket as a side effect, and the returned list is
      // the live bucket, not a copy.
      if (!this.m_buckets.TryGetValue(exactRenderFlags, out result)) {
        result = new System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode>();
        this.m_buckets.Add(exactRenderFlags, result);
      }
      return result;
    }
    
    public System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> GetBuckets(Pridaren.Graphics.RenderMode renderMode) {
      // With None as the negative filter, (None & key) is always None, so nothing is excluded.
      return this.GetBuckets(renderMode, RenderMode.None);
    }
    
    public System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> GetBuckets(Pridaren.Graphics.RenderMode positiveFilter, Pridaren.Graphics.RenderMode negativeFilter) {
      System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> result = new System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode>();
      bool fitsPositiveFilter;
      bool failsNegativeFilter;
      foreach (System.Collections.Generic.KeyValuePair<Pridaren.Graphics.RenderMode, System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode>> pair in this.m_buckets) {
        // Every flag in positiveFilter must be set in the key; positiveFilter None matches all
        // keys. For example, with positive X and negative Y, key X|Z is included, while X|Y and Z
        // are not.
        fitsPositiveFilter = ((positiveFilter & pair.Key) == positiveFilter);
        failsNegativeFilter = ((negativeFilter & pair.Key) == RenderMode.None);
        if ((fitsPositiveFilter 
                    && failsNegativeFilter)) {
          // The result is a fresh list in dictionary enumeration order.
          result.AddRange(pair.Value);
        }
      }
      return result;
    }
  }
  
  /// <summary>
  /// Lets render passes depend on the bucket operations without the concrete dictionary-backed
  /// gatherer.
  /// </summary>
  public interface IRenderGatherer {
    
    void Add(Pridaren.Dom.Rendering.TraverseNode node);
    
    void Clear();
    
    bool Contains(Pridaren.Dom.Rendering.TraverseNode node);
    
    bool Remove(Pridaren.Dom.Rendering.TraverseNode node);
    
    int Count {
      get;
    }
    
    System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> GetExactBucket(Pridaren.Graphics.RenderMode exactRenderFlags);
    
    System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> GetBuckets(Pridaren.Graphics.RenderMode positiveFilter);
    
    System.Collections.Generic.List<Pridaren.Dom.Rendering.TraverseNode> GetBuckets(Pridaren.Graphics.RenderMode positiveFilter, Pridaren.Graphics.RenderMode negativeFilter);
  }
}
