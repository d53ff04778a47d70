/*
 * Defines a serializable set of string tags with set-style queries, plus a named tag record and a
 * weighted tag list. TagList keeps its tags in a HashSet at runtime. It copies them to a list
 * before Unity serializes it and rebuilds the set afterwards, so duplicates vanish and order is
 * not kept. Union and Copy return new lists and leave the source unchanged.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dorvino.code.engine
{
	[System.Serializable]
	public class Tag
	{
		public string TagName;
		public int TagID;
		public Color ReferenceColor;
	}
	
	[System.Serializable]
    public class TagListWeighted {
		public TagList Tags;
		[Range(0, 100)]
		public int Weight = 100;
	}
	
	[System.Serializable]
	public class TagList : ISerializationCallbackReceiver, IEnumerable
	{
		/// Data

		[SerializeField]
		List<string> serialized_tags;
		
		/// <summary>
		/// Runtime store; the serialized list is only a mirror rebuilt in OnBeforeSerialize.
		/// </summary>
		HashSet<string> tags;

		
		/// Constructors

		public TagList()
		{
	    	    tags = new HashSet<string>();
		}

		public TagList(params string[] list)
		{
			tags = new HashSet<string>();

			for(int i = 0; i < list.Length; i++)
			{
				tags.Add(list[i]);
			}
		}


	    void ISerializationCallbackReceiver.OnBeforeSerialize() 
		{
			if(serialized_tags == null)
			{
				serialized_tags = new List<string>();
			}
			serialized_tags.Clear();

			serialized_tags.AddRange(tags);
		}

		void ISerializationCallbackReceiver.OnAfterDeserialize()
		{
			// Duplicate names in the serialized list collapse into one entry here.
			tags = new HashSet<string>(serialized_tags);
		}

		public override string ToString()
		{
			if (tags == null)
				return base.ToString();
			// Joins tags with '+', e.g. {a, b} gives "a+b"; an empty list gives an empty string.
			string result = string.Empty;
			foreach (string t in tags)
				result = result + t + "+";
			result = result.Trim();
			result = result.TrimEnd('+');
			return result;
		}
		
		public int Count
		{
		    get
		    {
					return tags.Count;
	    	    }
		}

		/// <summary>
		/// Copies from index 0; the array must be at least Count long, or CopyTo throws.
		/// </summary>
		public void GetTagsList(string[] array)
		{
	    	    tags.CopyTo(array);
		}

		public bool HasTag(string tag)
		{
	    	    return tags.Contains(tag);
		}


	    	/// <summary>
	    	/// Substring match, e.g. subTag "fire" matches tag "fireball".
	    	/// </summary>
	    	public bool HasTagThatContains(string subTag)
	    	{
			foreach (string t in tags)
				if (t.Contains(subTag))
					return true;

			return false;
		}

		public void AddTag(string tag)
		{
	    	    tags.Add(tag);
		}

		public void RemoveTag(string tag)
		{
	    	    tags.Remove(tag);
		}

		/// <summary>
		/// Null or empty entries in other are ignored, and a null list counts as satisfied.
		/// </summary>
		public bool HasAll(List<string> other)
		{
			if(other == null)
				return true;
			
			foreach(string tag in other)
			{
				if(!string.IsNullOrEmpty(tag) && !tags.Contains(tag))
				{
					return false;
				}
			}
			
			return true;
		}

		public bool HasAll(TagList other)
		{
	    	    return tags.IsSupersetOf(other.tags);
		}

		public bool HasAny(TagList other)
		{
	    	    return tags.Overlaps(other.tags);
		}

		/// <summary>
		/// A null array returns false, and null or empty entries are skipped.
		/// </summary>
		public bool HasAny(params string[] tagss)
		{
			if(tagss == null)
				return false;
			
			foreach(string tag in tagss)
			{
				if(string.IsNullOrEmpty(tag))
					continue;

				if(tags.Contains(tag))
				{					
					return true;
				}
			}

			return false;
		}

		/// <summary>
		/// A null has or excludes lets that condition pass, e.g. tags {a, b} with has {a} and
		/// excludes {c} returns true.
		/// </summary>
		public bool HasAndExcludes(TagList has, TagList excludes)
		{
		    	bool hasEnough = has == null || tags.IsSupersetOf(has.tags);
		    	bool withoutExcluded = excludes == null || !tags.Overlaps(excludes.tags);

			return hasEnough && withoutExcluded;
		}

		public TagList Union(TagList other)
		{
			TagList newTagList = new TagList();
			newTagList.tags = new HashSet<string>(this.tags);
			newTagList.tags.UnionWith(other.tags);

			return newTagList;
		}

		public TagList Copy()
		{
			TagList newTagList = new TagList();
			newTagList.tags = new HashSet<string>(this.tags);

			return newTagList;
		}

		public TagList Union(params string[] newtags)
		{
			TagList newTagList = new TagList();
			newTagList.tags = new HashSet<string>(this.tags);
			newTagList.tags.UnionWith(newtags);

			return newTagList;
		}

		/// Enumerable member
		public IEnumerator GetEnumerator ()
		{
			foreach( string tag in tags )
				yield return tag;
		}
	}
}
