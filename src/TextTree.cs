/*
 * Builds, writes and parses a tree of string key/value nodes in an indented text format. Each node
 * is one line holding its key, then an optional space and value, with its children indented one
 * space deeper. Typed Add overloads turn vectors, colors, numbers and game objects into
 * invariant-culture strings or saved indexes, and most of them skip a value equal to its default.
 * The matching Get methods parse these back and return that same default when the key is absent.
 * Write emits the format recursively, and Read rebuilds it by tracking the last node added at each
 * indent depth.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using Boo.Lang.Runtime;
using UnityEngine;

/// <summary>
/// indentChars is a shared buffer of 32 spaces that WriteIndent slices. The constructors only set
/// key and value; children are created lazily by Add.
/// </summary>
[System.Serializable] public sealed class TextTree { private string key ;private string value ; private Dictionary<string, TextTree> subtree ; private string comment ; public bool open ; [System.NonSerialized] public static readonly char[] indentChars = "                                ".ToCharArray (); private bool initialized; public TextTree () { if (initialized) return ;initialized=true; } public TextTree ( string k ) { if (initialized) { } else initialized=true ; this.key = k ; } 
public TextTree ( string  k  ,  string value ) { if (initialized) { } else initialized=true; this.key = k; this.value = value; } 

/// <summary>
/// Ints are formatted with the invariant culture so that GetInt's parse reads them back the same
/// way on any locale.
/// </summary>
public TextTree ( string k , int  value   ) { if (initialized) { } else initialized=true ; this.key = k ; this.value = value.ToString (CultureInfo.InvariantCulture) ; } public TextTree  Add ( string  k  ,  RandomStream  v )
{ if ( v != null ) this.Add ( k , v.State () ) ; return null ; } public TextTree  Add ( string  k  ,  Transform t ) { return this.Add ( k , string.Format ( CultureInfo.InvariantCulture , "{0:R},{1:R},{2:R},{3:R},{4:R},{5:R},{6:R}" , t.localPosition.x ,
t.localPosition.y , t.localPosition.z , t.localRotation.x , t.localRotation.y , t.localRotation.z , t.localRotation.w ) ) ; } public TextTree Add ( string k , Vector3  v ) { return this.Add ( k , string.Format ( CultureInfo.InvariantCulture ,"{0:R},{1:R},{2:R}" , v.x , v.y , v.z ) ) ; } public TextTree  Add ( string k , Quaternion q                                              )
{ return this.Add ( k , string.Format ( CultureInfo.InvariantCulture , "{0:R},{1:R},{2:R},{3:R}" , q.x , q.y , q.z , q.w ) ) ; } public TextTree  Add ( string  k  , Color c ) { return this.Add ( k , string.Format ( CultureInfo.InvariantCulture , "{0:R},{1:R},{2:R},{3:R}" , c.r , c.g , c.b , c.a ) ) ; } public TextTree Add ( string k ,
DateTime t ) { return this.Add ( k , t.Ticks.ToString () ) ; } public TextTree  Add ( string k , int v ) { return Add ( k , v , 0 ) ; } 
/// <summary>
/// A null type becomes -1, which equals the default, so no key is written. GetMonsterType then sees
/// the -1 default and returns null.
/// </summary>
public TextTree  Add ( string k , MonsterType m )  {
return  Add ( k , m == null ? -1 : m.index , -1 );
 
 } public TextTree  Add ( string k , ItemType i ) { return Add(k, i == null ? -1 : i.index, -1); } 
/// <summary>
/// When the !c test holds, -1 is passed and equals the default, so nothing is written. GetCreature
/// then receives -1 for the absent key.
/// </summary>
public TextTree Add(string k, Creature c) {
return Add(k, !c ? -1 : c.GetIndex(), -1);  } public TextTree Add ( string k , Item i ) {
 // Add(bool) stores true as a key with an empty value and stores nothing for false, because
 // GetBoolean tests only for the key's presence. Add(float) skips 0 because GetFloat returns 0 for
 // a missing key.
 return Add ( k , ! i ? -1 : i.GetIndex () , -1 ) ; } public TextTree  Add ( string  k  , SpecialWalls s ) { if ( s ) this.Add ( k , string.Format ( CultureInfo.InvariantCulture , "{0},{1}" , s.room.index , s.room.SpecialWallsIndex ( s ) ) ) ; return null ; } public TextTree  Add ( string  k , bool v ) { return v ?
this.Add ( k , string.Empty ) :
null ;
} public TextTree  Add ( string k , float  v ) {  return 
v != 0 ? Add ( k , v.ToString ( "R" ,CultureInfo.InvariantCulture) ) : null ;
} public TextTree Add ( string k ,float v , float def ) {
// Add(k, 1.5f, 1f) writes "1.5", while Add(k, 1f, 1f) writes nothing. The reader must then call
// GetFloat(k, 1f) to get the same value back.
return v != def ? Add ( k , v.ToString ("R", CultureInfo.InvariantCulture) ) : null;
  } public TextTree Add ( string k , double v ) {
// The "R" round-trip format keeps every digit, so parsing the text gives back the exact double.
return  v != 0 ?  Add ( k , v.ToString( "R" , CultureInfo.InvariantCulture ) ) : null;
  } 
/// <summary>
/// Add(k, 5, 0) writes "5". Add(k, -1, -1) writes nothing, which is how missing object references
/// are kept out of the text.
/// </summary>
public TextTree Add ( string k , int v , int def ) {
return v != def ?  Add ( k , v.ToString ( CultureInfo.InvariantCulture ) ) : null;
  } 
  /// <summary>
  /// EscapeString doubles backslashes before it encodes newlines. The other order would turn a
  /// newline into \n and then double that backslash into \\n, which reads back as a literal
  /// backslash followed by n. Escaping is needed because a raw newline would end the line in Read.
  /// </summary>
  public TextTree  Add ( string k ) { return Add ( k , string.Empty ) ; } public TextTree AddText ( string  k , string  v ) { return Add ( k , EscapeString ( v ) ) ; } public static string  EscapeString ( string  v ) { return v.Replace (
"\\" , "\\\\" ).Replace ( "\n" , "\\n" ).Replace( "\r" , "\\r" ); } public static string UnescapeString ( string v ) { return
System.Text.RegularExpressions.Regex.Replace ( v , "\\\\([\\\\nr])" , m => m.Groups[1].Value == "n" ? "\n" : m.Groups[1].Value == "r" ? "\r" : "\\" ); } public TextTree  Add ( string  k  , string v )
{
// Dictionary.Add throws on a duplicate key, so each key may be added only once per node. Add
// returns the new child so that callers can nest further keys under it.
if ( subtree == null ) subtree = new Dictionary<string , TextTree > (); TextTree textTree = new TextTree ( k , v ) ; subtree.Add ( k , textTree ) ; return textTree ; }
/// <summary>
/// A null or empty array writes nothing, and GetCommaList returns an empty array for the absent
/// key.
/// </summary>
public TextTree  AddCommaList ( string k , string[] v ) { if ( v != null && v.Length > 0 ) return Add ( k , string.Join ( "," , v ) ) ;
 return null ; }
public void Remove ( string k ) { if ( subtree != null ) this.subtree.Remove ( k ) ; }
/// <summary>
/// An absent key reaches Dungeon.SavedItem and Dungeon.SavedCreature as -1.
/// </summary>
public Item GetItem(string k) { return Dungeon.SavedItem(this.GetInt(k, -1)); } public Creature GetCreature(string k){return Dungeon.SavedCreature(this.GetInt(k,-1));} public MonsterType  GetMonsterType ( string k ) {
int index = this.GetInt(k,-1);
return index >= 0 ? Dungeon.instance.monsterTypes[index]: null ; } public ItemType GetItemType(string k) {
int index = this.GetInt ( k ,- 1 );
return index >= 0 ? Dungeon.instance.itemTypes [ index ]: null; } public RandomStream GetRandomStream(string k) {
// Returns null when the key is absent, matching Add(RandomStream), which writes nothing for a null
// stream.
return subtree != null && this.subtree.ContainsKey(k)? RandomStream.FromState(this.Get(k)) : null; } public SpecialWalls GetSpecialWalls(string k)
{
  // An absent key gives an empty list, so its length is not 2 and the result is null. The first
  // number is the room index and the second is the index within that room.
  SpecialWalls specialWalls; string[] commaList = this.GetCommaList(k); if (commaList.Length != 2) specialWalls = null;
  else {
      Room room = Dungeon.instance.RoomAtIndex(int.Parse(commaList[0]));
      specialWalls = room.SpecialWallsAtIndex(int.Parse(commaList[1]));
  }
  return specialWalls;
} public void  GetTo ( string k , Transform t )
{
string[] commaList = this.GetCommaList ( k ) ;
// Items 0 to 2 hold the position and items 3 to 6 hold the rotation, in the order Add(Transform)
// wrote them. An absent key gives an empty list, so the indexing throws.
t.localRotation = new Quaternion (float.Parse(commaList[3], CultureInfo.InvariantCulture), float.Parse(commaList[4], CultureInfo.InvariantCulture),float.Parse(commaList[5], CultureInfo.InvariantCulture),float.Parse(commaList[6], CultureInfo.InvariantCulture));
t.localPosition = new Vector3( float.Parse(commaList[0],CultureInfo.InvariantCulture) , float.Parse(commaList[1], CultureInfo.InvariantCulture), float.Parse(commaList[2], CultureInfo.InvariantCulture)) ;} public Vector3 GetVector3(string k) {
string[] commaList = this.GetCommaList(k);
return  new Vector3( float.Parse(commaList[0], CultureInfo.InvariantCulture), float.Parse(commaList[1], CultureInfo.InvariantCulture), float.Parse(commaList[2], CultureInfo.InvariantCulture));
} public Quaternion GetQuaternion(string k) {
string[] commaList = this.GetCommaList(k);
return  new Quaternion(float.Parse(commaList[0], CultureInfo.InvariantCulture), float.Parse(commaList[1], CultureInfo.InvariantCulture),float.Parse(commaList[2], CultureInfo.InvariantCulture),float.Parse(commaList[3], CultureInfo.InvariantCulture));
} public Color GetColor(string k) {
string[] commaList = this.GetCommaList(k); return  new Color(float.Parse(commaList[0], CultureInfo.InvariantCulture), float.Parse(commaList[1], CultureInfo.InvariantCulture), float.Parse(commaList[2], CultureInfo.InvariantCulture), float.Parse(commaList[3], CultureInfo.InvariantCulture));
} public DateTime  GetDateTime ( string k )
{ return new DateTime ( this.GetInt64 ( k ) ) ; } public float GetDouble(string k) {
// Parses the text as a double and narrows it to float, returning 0 when the key is absent.
return  subtree != null && this.subtree.ContainsKey(k)? (float) double.Parse(this.Get(k), CultureInfo.InvariantCulture) : 0; } public float GetFloat(string k) {
return  this.GetFloat(k, (float) 0); } public float GetFloat(string k, float def) {
return subtree != null && this.subtree.ContainsKey(k)? float.Parse(this.Get(k), CultureInfo.InvariantCulture) : def;
} public int GetInt(string k) {
// The 0 default mirrors Add(string, int), which skips 0.
return this.GetInt(k,0); } public bool GetBoolean(string k) {
// Only presence counts, so a key written with any value reads as true.
return null != this.subtree && this.subtree.ContainsKey(k); } public string GetString(string k, string def) { return this.subtree != null && this.subtree.ContainsKey(k) ?this.Get(k) : def;} public int GetInt(string  k , int def ) { return
this.subtree != null && this.subtree.ContainsKey(k) ? int.Parse(this.Get(k)) : def;} 
/// <summary>
/// GetInt64 has no default: it reads through Get, which indexes the dictionary directly, so an
/// absent key throws.
/// </summary>
public long GetInt64(string k) { return  long.Parse(this.Get(k)) ; }
/// <summary>
/// Reverses AddText by turning \n, \r and \\ back into a newline, a carriage return and a
/// backslash.
/// </summary>
public string GetText(string k) { return  UnescapeString(this.Get(k)) ;}
public string  Get ( string k ) { return  this.subtree[k].value ; } public string[] GetCommaList(string k) { return this.subtree != null && this.subtree.ContainsKey(k)? this.Get(k).Split(","[0]) : new string[0];} public TextTree  Subtree( string  k ) { return subtree != null && this.subtree.ContainsKey(k)? this.subtree[k] : null ; } public void SetComment( string  c ) { comment = c ; } public bool  HasSubtree( ) { return null != subtree ; } public Dictionary<string, TextTree>.Enumerator GetEnumerator() {
// Writes in 32-space chunks from a shared buffer, e.g. indent 70 writes 32, 32, then 6.
// A node saved with no children (an empty list) enumerates none.
return (subtree ?? new Dictionary<string, TextTree>()).GetEnumerator(); } public string  Comment () { return  comment ;} public static void WriteIndent( int indent , StringWriter s )  { if (indent <= 32) s.Write(indentChars, 0, indent); else { int remaining = indent; while (remaining > 32) { s.Write(indentChars); remaining -= 32; }
// Read(TextReader) passes a very large line limit. ReadHeader stops after 10 lines and returns the
// tree built so far.
s.Write(indentChars, 0, remaining); } } public static TextTree Read( string  s )  { StringReader r = new StringReader(s); return Read(r); } public static TextTree  Read ( TextReader s ) { return Read ( s , 9999999 ) ;} public static TextTree ReadHeader(TextReader s) { return Read(s, 10); } private static TextTree
Read( TextReader s , int maxLines )
{
  string lastLine = null;
  // lineNumber counts lines read; maxDepth caps nesting depth at 49 levels.
  int lineNumber = 0, maxDepth = 50;
  // textTrees[d] holds the node most recently added at indent d-1, which is the parent for lines
  // indented d. A line at indent 2 is added under textTrees[2], and the new node is stored in
  // textTrees[3] for its own children.
  TextTree[] textTrees = new TextTree[maxDepth];
  // A keyless root writes an empty line and its children at depth 1, so depth 1 starts as the root.
  int index = 0; textTrees[0] = textTrees[1] = new TextTree(); int charsRead = 0;
  try {
    for (string readLine = s.ReadLine(); readLine != null; readLine = s.ReadLine()) {
      // Once maxLines is passed, the loop breaks and the partial tree is still returned.
      charsRead += readLine.Length+1; lastLine = readLine; ++lineNumber; if (lineNumber > maxLines) break;
      if (readLine.Length != 0) {
        // Only spaces count as indent, so a tab becomes part of the key.
        int indent = 0; for (; indent < readLine.Length && readLine[indent] == " "[0]; ++indent) { }
        // Blank lines and lines whose first non-space character is '#' are skipped. Write's
        // comment lines are therefore not restored.
        if (indent != readLine.Length && readLine[indent] != "#"[0]) {
          int space = readLine.IndexOf(" "[0], indent);
          string key, value;
          // The split happens at the first space after the indent, and the value keeps the rest of
          // the line. For example, "  name Old Bob" gives indent 2, key "name" and value "Old
          // Bob".
          if (space > 0) { key = readLine.Substring(indent, space - indent); value = readLine.Substring(space + 1); }
          else { key = readLine.Substring(indent); value = string.Empty; }
          index = indent;
          // Indent 49 or more is rejected, since textTrees[index + 1] must fit in the 50-slot
          // array.
          if (index + 1 >= maxDepth) { Debug.LogError(lineNumber + ": depth exceeded"); return null; }
          // Only at indent 1 is a duplicate logged and skipped. A duplicate at any other depth
          // makes Dictionary.Add throw, and the catch turns that into a logged error and a null
          // result.
          if (index == 1 && textTrees[index].GetBoolean(key)) {
            Debug.LogError("Ignore dup: " + key + " = " + value);
          }
          else textTrees[index + 1] = textTrees[index].Add(key, value);
        }
      }
    }
  }
  catch (Exception ex) { Debug.LogError(lineNumber + ": " + "<" + lastLine + ">" + ex.ToString()+": "+lastLine); return null; }
  // The keyless root is returned, and the top-level keys are its children.
  if (textTrees[0] == null) Debug.LogError("No save data"); return textTrees[0];
}
public override string ToString() {
  StringWriter s = new StringWriter(); this.Write(s); return s.ToString();  } public void  Write( StringWriter s ) { this.Write(0, s); } public void Write(int indent, StringWriter s) {
  // A comment is written on its own "# " line just above its node, at the same indent.
  if (!string.IsNullOrEmpty(this.comment)) { TextTree.WriteIndent(indent, s); s.Write("# "); s.WriteLine(this.comment); } TextTree.WriteIndent(indent, s);
  // An empty or null value writes only the key, which is the form Add(bool) and Add(string) use.
  s.Write(key); if (!string.IsNullOrEmpty(this.value)) { s.Write(" "); s.Write(this.value); } s.WriteLine();
  // Children are written one space deeper, in dictionary enumeration order. A child whose stored
  // key differs from its dictionary key is logged and still written.
  if (null != this.subtree) { ++indent; using (Dictionary<string, TextTree>.Enumerator enumerator = this.subtree.GetEnumerator()) { while (enumerator.MoveNext()) { if (enumerator.Current.Key != enumerator.Current.Value.key) Debug.LogError(string.Format("Error: {0} != {1}", enumerator.Current.Key, enumerator.Current.Value.key));
  enumerator.Current.Value.Write(indent, s); } } }
} public string Key () { return key ; }public string Value() { return value;}}
